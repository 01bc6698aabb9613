//剧情对话结束的回调
public delegate void FinishHandler();

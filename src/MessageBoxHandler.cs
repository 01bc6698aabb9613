//消息框按钮的回调
public delegate void MessageBoxHandler();

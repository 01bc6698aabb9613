//人物详情窗口：标题是人物名，内容是相关成语和介绍；窗口逻辑和书籍详情（bookDetail）相同
public class peopleDetail : bookDetail
{
}

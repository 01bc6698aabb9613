//答题的一道题
public struct QUIZ_RECORD
{
    public string questionStr;//题目
    public string[] opts;//选项
    public string review;//解析
    /// <summary>
    /// This is a struct, but opts is an array, so copies share the same options.
    /// </summary>
    public int answerIndex;//正确选项的序号
}

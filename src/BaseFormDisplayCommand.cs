namespace SJZD
{
    /// <summary>
    /// 窗体显示命令
    /// </summary>
    class BaseFormDisplayCommand
    {
    }
}

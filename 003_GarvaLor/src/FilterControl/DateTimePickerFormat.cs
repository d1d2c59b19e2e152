/*
 * Lists the display formats for a page's date-time picker: long, short, time or custom.
 */
namespace FilterControl
{
    //
    // 摘要:
    //    定义页面组合框选项显示格式
    public enum DateTimePickerFormat
    {
        Long,
        Short,
        Time,
        Custom
    }
}

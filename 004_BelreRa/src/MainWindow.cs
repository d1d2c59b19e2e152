namespace BelreRa
{
    /// <summary>
    /// GLMClient.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
    }
}

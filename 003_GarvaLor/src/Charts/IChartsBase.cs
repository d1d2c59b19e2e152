/*
 * Declares the data object and 3D flag that a chart base type exposes to its users.
 */
namespace Charts
{
    //
    // 摘要:
    //     定义ChartsBase继承接口
    public interface IChartsBase
    {
		object DataObj {get;set;}
		bool Is3D {get;set;}
    }
}

/*
 * Lists the two layouts a statistics chart can take: stacked or juxtaposed.
 */
using System.Collections.Generic;

namespace Charts
{
    //
    // 摘要:
    //     定义统计图形的样式
    public enum ChartStyle
    {
        Stack,
		Juxtaposition
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Charts {
    /// <summary>
    /// Series per product name, and a shared maximum count.
    /// </summary>
    public struct StepLineChartsData {
        public Dictionary<string, List<CLineData>> Data { get; set; }
        public int MaxCount { get; set; }
    }
}

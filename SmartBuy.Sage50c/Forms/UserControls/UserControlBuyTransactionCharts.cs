using System.Windows.Forms;
using SmartBuy.Sage50c.Controllers;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public partial class UserControlBuyTransactionCharts : UserControl
    {
        private string _documet;

        public UserControlBuyTransactionCharts()
        {
            InitializeComponent();
        }

        public UserControlBuyTransactionCharts(SmartFramework.Sage50c.Interfaces.ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
        }

        #region Properties

        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        /// <summary>
        /// Setting the document redraws the chart at once, using series, legend and area index 0.
        /// SmartApp should be set before this.
        /// </summary>
        public string Document { get => _documet; set { _documet = value; CreatePieChart(0); } }

        #endregion Properties

        /// <summary>
        /// chartID indexes Series, Legends and ChartAreas alike, so all three need an entry at that
        /// index. The designer adds only one of each. The bound data must expose "Legend" and
        /// "Value" members.
        /// </summary>
        public void CreatePieChart(int chartID)
        {
            chartPercetange.Series[chartID].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
            chartPercetange.Series[chartID].XValueMember = "Legend";
            chartPercetange.Series[chartID].YValueMembers = "Value";
            chartPercetange.Series[chartID].IsValueShownAsLabel = true;
            chartPercetange.Legends[chartID].Enabled = true;
            chartPercetange.ChartAreas[chartID].Area3DStyle.Enable3D = false;

            var loadChartsController = new LoadChartsController(SmartApp) { Document = this.Document };
            chartPercetange.DataSource = loadChartsController.LoadDocumentInfoPieChart();
            chartPercetange.DataBind();
        }
    }
}

/*
 * Shows a pie chart of figures for one document. Setting Document rebuilds the chart:
 * CreatePieChart styles the designer's single series, legend and chart area at index 0. It then
 * asks a LoadChartsController, built from SmartApp and the current Document, for the rows and
 * binds them.
 */
using System.Windows.Forms;
using SmartBuy.Sage50c.Controllers;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public partial class UserControlBuyTransactionCharts : UserControl
    {
        private string _document;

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
        /// The chart is redrawn as soon as Document is set, using the SmartApp held at that moment,
        /// so SmartApp should be assigned first, for example through the constructor.
        /// </summary>
        public string Document { get => _document; set { _document = value; CreatePieChart(0); } }

        #endregion Properties

        public void CreatePieChart(int chartID)
        {
            chartPercentage.Series[chartID].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
            // The bound rows must expose members named Legend, which gives each slice's label, and
            // Value, which gives its size.
            chartPercentage.Series[chartID].XValueMember = "Legend";
            chartPercentage.Series[chartID].YValueMembers = "Value";
            chartPercentage.Series[chartID].IsValueShownAsLabel = true;
            chartPercentage.Legends[chartID].Enabled = true;
            chartPercentage.ChartAreas[chartID].Area3DStyle.Enable3D = false;

            var loadChartsController = new LoadChartsController(SmartApp) { Document = this.Document };
            chartPercentage.DataSource = loadChartsController.LoadDocumentInfoPieChart();
            chartPercentage.DataBind();
        }
    }
}

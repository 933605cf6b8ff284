namespace SmartBuy.Sage50c.Forms.UserControls
{
    partial class UserControlBuyTransactionCharts
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.chartPercentage = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.chartPercentage)).BeginInit();
            this.SuspendLayout();
            // 
            // chartPercentage
            // 
            chartArea1.Name = "ChartArea1";
            this.chartPercentage.ChartAreas.Add(chartArea1);
            this.chartPercentage.Dock = System.Windows.Forms.DockStyle.Fill;
            legend1.Name = "Legend1";
            this.chartPercentage.Legends.Add(legend1);
            this.chartPercentage.Location = new System.Drawing.Point(0, 0);
            this.chartPercentage.Name = "chartPercentage";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chartPercentage.Series.Add(series1);
            this.chartPercentage.Size = new System.Drawing.Size(1038, 400);
            this.chartPercentage.TabIndex = 0;
            this.chartPercentage.Text = "chart1";
            // 
            // UserControlBuyTransactionCharts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chartPercentage);
            this.Name = "UserControlBuyTransactionCharts";
            this.Size = new System.Drawing.Size(1038, 400);
            ((System.ComponentModel.ISupportInitialize)(this.chartPercentage)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataVisualization.Charting.Chart chartPercentage;

        #endregion Component Designer generated code
    }
}

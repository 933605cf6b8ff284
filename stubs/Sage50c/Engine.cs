// Stand-in for the host ERP's engine objects: system settings (S50cSys22), the front-office
// message box (S50cCore22) and the VBA message-box enums. Plain values, no ERP behind them.
using S50cBO22;
using System;
using System.Windows.Forms;
using VBA;

namespace S50cSys22
{
    public enum DocumentTypeEnum { dcTypePurchase = 0, dcTypeSale = 1, dcTypeStock = 2 }

    public class SystemSettings
    {
        public QuickSearchDefaults QuickSearchDefaults { get; } = new QuickSearchDefaults();
        public Currency BaseCurrency { get; } = new Currency { CurrencyID = "EUR", Symbol = "€", SaleExchange = 1 };
        public Currency AlternativeCurrency { get; } = new Currency { CurrencyID = "USD", Symbol = "$", SaleExchange = 1.1 };
        public WorkstationInfo WorkstationInfo { get; } = new WorkstationInfo();
        public StartUpInfo StartUpInfo { get; } = new StartUpInfo();
    }

    public class QuickSearchDefaults
    {
        public int PriceLineID { get; set; } = 1;
        public int WarehouseID { get; set; } = 1;
        public string LanguageID { get; set; } = "PT";
        public bool DisplayDiscontinued { get; set; }
        public double EuroConversionRate { get; set; } = 1;
        public string DefaultTransDocumentID { get; set; } = "FC";
    }

    public class WorkstationInfo
    {
        public short WorkstationID { get; set; } = 1;
        public string DefaultTransSerial { get; set; } = "1";
    }

    public class StartUpInfo
    {
        public bool UseItemSearchAlterCurrency { get; set; }
        public string OSLanguageID { get; set; } = "PT";
    }
}

namespace S50cCore22
{
    public class CoreGlobalSettings
    {
        /// <summary>Answers a message instead of showing it, when set (tests and tries set it).</summary>
        public static Func<string, VbMsgBoxStyle, VbMsgBoxResult> Answer;

        public VbMsgBoxResult MsgBoxFrontOffice(string prompt, VbMsgBoxStyle buttons, string title)
        {
            if (Answer != null) return Answer(prompt, buttons);
            var result = MessageBox.Show(prompt, title, buttons.HasFlag(VbMsgBoxStyle.vbYesNo) ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
            return result == DialogResult.Yes ? VbMsgBoxResult.vbYes : result == DialogResult.No ? VbMsgBoxResult.vbNo : VbMsgBoxResult.vbOK;
        }
    }
}

namespace VBA
{
    /// <summary>
    /// Only some of VBA's members appear here: VBA also defines vbOKCancel, vbYesNoCancel and
    /// others in VbMsgBoxStyle, and vbAbort, vbRetry and vbIgnore in VbMsgBoxResult.
    /// </summary>
    [Flags]
    public enum VbMsgBoxStyle { vbOKOnly = 0, vbYesNo = 4, vbCritical = 16, vbQuestion = 32, vbExclamation = 48, vbInformation = 64 }

    public enum VbMsgBoxResult { vbOK = 1, vbCancel = 2, vbYes = 6, vbNo = 7 }
}

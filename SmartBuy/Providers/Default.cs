/*
 * Provider settings of one import profile: its target document, series, warehouse, salesman,
 * payment, field mappings, filters and source query.
 */
using SmartFramework.Core.Models;
using System.Collections.Generic;
using System.Drawing;
using SmartBuy.Sage50c.Interfaces;
using SmartBuy.Sage50c.Enums;

namespace SmartBuy.Providers
{
    public class Default : IProviderSettings
    {
        public string ID { get; set; }

        public Enums.Provider ProviderID { get; set; } = Enums.Provider.Default;

        public bool Active { get; set; }

        public string ProfileName { get; set; }

        /// <summary>
        /// Background colour for read-only cells; light gray unless the profile sets another.
        /// </summary>
        public Color ColorCellReadyOnly { get; set; } = Color.LightGray;

        /// <summary>
        /// These are nullable, so they stay null when a profile leaves them unset.
        /// </summary>
        public long? DocumentType { get; set; }
        public string TransDoc { get; set; }
        public string TransSerial { get; set; }
        public int? WarehouseID {get;set;}
        public long? SalesmanID { get; set; }
        public int? PaymentID { get; set; }
        public List<MappingField> MappingFields { get; set; }
        public List<MappingFieldFilter> MappingFieldsFilter { get; set; }
        public string QuerySQL { get; set; }
    }
}

/*
 * Lists the other source column names that map to one destination field.
 */
using System.Collections.Generic;

namespace SmartBuy.Models
{
    public class MappingFieldAlternativeNames
    {
        public string Destination { get; set; }

        public List<string> AlternativeNames { get; set; } = new List<string>();
    }
}

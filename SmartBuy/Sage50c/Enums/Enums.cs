/*
 * Defines the provider choices, each with its display text in a Description attribute.
 */
namespace SmartBuy.Sage50c.Enums

{
    public class Enums

    {
        public enum Provider
        {
            [System.ComponentModel.Description("<< Selecione o Provedor >>")]
            None = 0,
            [System.ComponentModel.Description("Default")]
            Default = 1,
        };
    }
}

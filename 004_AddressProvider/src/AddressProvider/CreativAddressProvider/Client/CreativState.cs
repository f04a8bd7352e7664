/*
 * Service status of a result: a numeric code and a text, where Ok is code 0.
 */
namespace AddressProvider.CreativAddressProvider.Client
{
    public class CreativState
    {
        public const int Ok = 0;
        public string Text { get; set; }
        public int Code { get; set; }
    }
}

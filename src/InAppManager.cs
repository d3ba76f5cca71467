using System.Globalization;

namespace HypercubeCommon.Shared
{
    /// <summary>
    /// The store's in-app products. The store (billing) is not here: it has no products and nothing
    /// is ever paid, so an offer's price is its own dollar value.
    /// </summary>
    public class InAppManager
    {
        public static InAppManager Instance { get; } = new InAppManager();

        public string GetFormattedPriceOfInApp(HCBaseOffer offer)
        {
            return "$" + offer.DollarValue.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}

// HCBaseOffer imports this namespace too; none of the code it uses belongs there yet.
namespace Hypercube.Shared
{
}

// Stand-in for Unity IAP's Product and ProductDefinition (UnityEngine.Purchasing); a product's receipt stays null
// until a test marks it paid.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }

        public string receipt { get; internal set; }

        public bool hasReceipt => !string.IsNullOrEmpty(receipt);

        internal Product(string id)
        {
            definition = new ProductDefinition(id, id);
        }
    }
}

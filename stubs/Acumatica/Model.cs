// Replaces the Acumatica REST client's models (not served here): only the members that
// brasatia uses, in the JSON form of the ERP's contract-based REST API.
using Acumatica.RESTClient.Model;
using Newtonsoft.Json;

namespace Acumatica.RESTClient.Model
{
    // {"value": …}, set from a plain value
    public class ValueField<T>
    {
        [JsonProperty("value")]
        public T Value { get; set; }

        public static implicit operator ValueField<T>(T value)
        {
            return new ValueField<T> { Value = value };
        }
    }

    public class CustomField
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }
    }

    public class CustomBooleanField : CustomField
    {
        public CustomBooleanField(bool value, string type)
        {
            Value = value;
            Type = type;
        }
    }

    public class Entity
    {
        [JsonProperty("id")]
        public Guid? ID { get; set; }

        [JsonProperty("rowNumber")]
        public int? RowNumber { get; set; }

        [JsonProperty("note")]
        public ValueField<string> Note { get; set; }

        [JsonProperty("custom")]
        public Dictionary<string, Dictionary<string, CustomField>> Custom { get; set; }
    }
}

namespace Acumatica.Default_20_200_001.Model
{
    public class SalesOrder : Entity
    {
        public ValueField<string> OrderType { get; set; }
        public ValueField<string> OrderNbr { get; set; }
        public ValueField<string> CustomerID { get; set; }
        public ValueField<string> CustomerOrder { get; set; }
        public ValueField<DateTime> Date { get; set; }
        public ValueField<DateTime> RequestedOn { get; set; }
        public ValueField<bool> ShipToAddressOverride { get; set; }
        public Address ShipToAddress { get; set; }
        public DocContact ShipToContact { get; set; }
        public List<SalesOrderDetail> Details { get; set; }
    }

    public class SalesOrderDetail : Entity
    {
        public ValueField<int> LineNbr { get; set; }
        public ValueField<string> InventoryID { get; set; }
        public ValueField<decimal> OrderQty { get; set; }
    }

    public class Address
    {
        public ValueField<string> AddressLine1 { get; set; }
        public ValueField<string> AddressLine2 { get; set; }
        public ValueField<string> City { get; set; }
        public ValueField<string> State { get; set; }
        public ValueField<string> PostalCode { get; set; }
        public ValueField<string> Country { get; set; }
    }

    public class DocContact
    {
        public ValueField<string> Phone1 { get; set; }
    }
}

namespace Acumatica.Manufacturing_21_200_001.Model
{
    public class ProductionOrder : Entity
    {
        public ValueField<string> OrderType { get; set; }
        public ValueField<string> ProductionNbr { get; set; }
        public ValueField<string> InventoryID { get; set; }
        public ValueField<decimal> QtytoProduce { get; set; }
        public ValueField<string> SOOrderType { get; set; }
        public ValueField<string> SOOrderNbr { get; set; }
        public ValueField<int> SOLineNbr { get; set; }
    }
}

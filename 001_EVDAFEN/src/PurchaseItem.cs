/*
 * Product purchase record, packed as five '|'-separated fields and unpacked by position.
 */
using System.Text;

public class PurchaseItem
{
    public string productId;
    public int quantity = 0;
    public string title;
    public string description;
    public string price = string.Empty;
    private char _delim = '|';

    public PurchaseItem() {
    }

    public override string ToString()
    {
        return new StringBuilder()
            .Append(productId).Append(_delim)
            .Append(quantity).Append(_delim)
            .Append(title).Append(_delim)
            .Append(description).Append(_delim)
            .Append(price).ToString();
    }

    // Method to populate an instance with a packed string representation (see above).
    public void Unpack(string packedString)
    {
        // Example: id coins, quantity 2, null title and description and an empty price pack to
        // coins|2||| and unpack with an empty title and description. Fewer than five fields, or a
        // quantity that is not an integer, throws.
        string[] fields = packedString.Split(_delim);
        productId = fields[0];
        quantity = int.Parse(fields[1]);
        title = fields[2];
        description = fields[3];
        price = fields[4];
    }
}

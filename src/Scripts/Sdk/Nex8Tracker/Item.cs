/*
 * Describes a product item for tracking events. It is built with the nested Builder and serialized
 * through JsonObject under short keys. The twelve string fields default to empty and are always
 * written. The numeric fields use int.MinValue or double.MinValue to mean "not set" and are
 * written only when they hold any other value. The private constructor reads the Builder's
 * internal getters, so an Item can only be created through Build.
 */
namespace Nex8Tracking
{
    public sealed class Item : Nex8Tracking.Internal.Serialize.JsonObject
    {
        /// <summary>
        /// Copies the builder's values into the JSON map once; later builder changes do not affect
        /// this Item.
        /// </summary>
        private Item(Builder builder)
        {
            // String keys are written even when never set, with an empty value; a setter given
            // null leads to a JSON null.
            this.Put("ec1", builder.Category1);
            this.Put("ec2", builder.Category2);
            this.Put("ec3", builder.Category3);
            this.Put("en", builder.Name);
            this.Put("ew", builder.WebUrl);
            this.Put("eu", builder.UrlScheme);
            this.Put("ei", builder.Code);
            this.Put("es", builder.Sku);
            this.Put("ee", builder.Explanation);
            this.Put("ecy", builder.Currency);
            this.Put("ei1", builder.LargeImageUrl);
            this.Put("ei2", builder.SmallImageUrl);

            // MinValue is the "not set" marker, so SetStock(int.MinValue) behaves like never
            // calling it. For example, SetQuantity(2) writes "eq": 2, while leaving quantity unset
            // omits the eq key.
            if (builder.Stock != int.MinValue)
            {
                this.Put("est", builder.Stock);
            }
            if (builder.Quantity != int.MinValue)
            {
                this.Put("eq", builder.Quantity);
            }
            // This is an exact comparison with double.MinValue, so any other value, including 0,
            // is written.
            if (builder.CostPrice != double.MinValue)
            {
                this.Put("ecp", builder.CostPrice);
            }
            if (builder.UnitPrice != double.MinValue)
            {
                this.Put("eup", builder.UnitPrice);
            }
            if (builder.AmountPrice != double.MinValue)
            {
                this.Put("ea", builder.AmountPrice);
            }
        }

        /// <summary>
        /// A fluent builder: each setter returns this builder for chaining, and calling a setter
        /// twice keeps the last value. Build can be called repeatedly, and each call yields a
        /// separate Item from the current values.
        /// </summary>
        public class Builder
        {
            private string category1 = string.Empty;
            private string category2 = string.Empty;
            private string category3 = string.Empty;
            private string name = string.Empty;
            private string webUrl = string.Empty;
            private string urlScheme = string.Empty;
            private string code = string.Empty;
            private string sku = string.Empty;
            private string explanation = string.Empty;
            private string currency = string.Empty;
            private string largeImageUrl = string.Empty;
            private string smallImageUrl = string.Empty;
            /// <summary>
            /// MinValue marks the numeric fields as unset until their setters run.
            /// </summary>
            private int stock = int.MinValue;
            private int quantity = int.MinValue;
            private double costPrice = double.MinValue;
            private double unitPrice = double.MinValue;
            private double amountPrice = double.MinValue;

            public Builder()
            {
            }

            public Builder SetCategory1(string category1)
            {
                this.category1 = category1;
                return this;
            }

            public Builder SetCategory2(string category2)
            {
                this.category2 = category2;
                return this;
            }

            public Builder SetCategory3(string category3)
            {
                this.category3 = category3;
                return this;
            }

            public Builder SetName(string name)
            {
                this.name = name;
                return this;
            }

            public Builder SetWebSiteUrl(string webUrl)
            {
                this.webUrl = webUrl;
                return this;
            }

            public Builder SetAppUrlScheme(string urlScheme)
            {
                this.urlScheme = urlScheme;
                return this;
            }

            public Builder SetCode(string code)
            {
                this.code = code;
                return this;
            }

            public Builder SetSku(string sku)
            {
                this.sku = sku;
                return this;
            }

            public Builder SetExplanation(string explanation)
            {
                this.explanation = explanation;
                return this;
            }

            public Builder SetCurrency(string currency)
            {
                this.currency = currency;
                return this;
            }

            public Builder SetLargeImageUrl(string largeImageUrl)
            {
                this.largeImageUrl = largeImageUrl;
                return this;
            }

            public Builder SetSmallImageUrl(string smallImageUrl)
            {
                this.smallImageUrl = smallImageUrl;
                return this;
            }

            public Builder SetStock(int stock)
            {
                this.stock = stock;
                return this;
            }

            public Builder SetQuantity(int quantity)
            {
                this.quantity = quantity;
                return this;
            }

            /// <summary>
            /// Written under the "ea" key.
            /// </summary>
            public Builder SetAmountPrice(double amountPrice)
            {
                this.amountPrice = amountPrice;
                return this;
            }

            public Builder SetUnitPrice(double unitPrice)
            {
                this.unitPrice = unitPrice;
                return this;
            }

            public Builder SetCostPrice(double costPrice)
            {
                this.costPrice = costPrice;
                return this;
            }

            /// <summary>
            /// Each call runs the private Item constructor on the builder's current values.
            /// </summary>
            public Item Build()
            {
                return new Item(this);
            }

            /// <summary>
            /// Internal read access used only by the Item constructor.
            /// </summary>
            internal string Category1 { get { return this.category1; } }
            internal string Category2 { get { return this.category2; } }
            internal string Category3 { get { return this.category3; } }
            internal string Name { get { return this.name; } }
            internal string WebUrl { get { return this.webUrl; } }
            internal string UrlScheme { get { return this.urlScheme; } }
            internal string Code { get { return this.code; } }
            internal string Sku { get { return this.sku; } }
            internal string Explanation { get { return this.explanation; } }
            internal string Currency { get { return this.currency; } }
            internal string LargeImageUrl { get { return this.largeImageUrl; } }
            internal string SmallImageUrl { get { return this.smallImageUrl; } }
            internal int Stock { get { return this.stock; } }
            internal int Quantity { get { return this.quantity; } }
            internal double CostPrice { get { return this.costPrice; } }
            internal double UnitPrice { get { return this.unitPrice; } }
            internal double AmountPrice { get { return this.amountPrice; } }
        }
    }
}

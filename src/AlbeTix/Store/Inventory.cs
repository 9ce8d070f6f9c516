using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace AlbeTix.Store
{
    /// <summary>
    /// Acts as a container for Products and Currencies using a C# Generic List collection.
    /// Products and currencies can be added/remove from the
    /// collection using its methods.
    /// </summary>
    public class Inventory : MonoBehaviour
    {

        private List<Product> m_products;

        /// <summary>
        /// All products in the inventory as list.
        /// </summary>
        public virtual List<Product> products
        {
            get { return m_products; }
        }

        private List<Currency> m_currencies;

        /// <summary>
        /// All currencies in the inventory as list.
        /// </summary>
        public virtual List<Currency> currencies
        {
            get { return m_currencies; }
        }

        private bool m_initialized = false;
        /// <summary>
        /// Determines if the Inventory was properly initialized (ready for use).
        /// </summary>
        public virtual bool initialized
        {
            get { return m_initialized; }
        }
        
        #region UserCallbackMethods
        /// <summary>
        /// The lists exist only after Start; before it, products and currencies are null. The flag
        /// keeps a repeated call from replacing lists that already hold items.
        /// </summary>
        protected virtual void Start()
        {
            if (!m_initialized)
            {
                m_products = new List<Product>();
                m_currencies = new List<Currency>();
                m_initialized = true;
            }
        }
        
        protected virtual void OnEnabled() 
        {  }

        protected virtual void OnDisabled() 
        {  }

        protected virtual void OnDestroy()
        {  }
        
        #endregion


        #region CurrencyMethods
        /// <summary>
        /// Adds a currency too the inventory.
        /// </summary>
        /// <param name="c"></param>
        public virtual bool AddCurrency(Currency c)
        {
            // No duplicate check: the same currency, or another one with the same id, can be added
            // twice, and FindCurrency returns the first.
            if (c == null)
                return false;

            currencies.Add(c);
            return true;
        }

        /// <summary>
        /// Adds currencies too the inventory.
        /// </summary>
        /// <param name="collection"></param>
        public virtual bool AddCurrency(IEnumerable<Currency> collection)
        {
            if (collection == null)
                return false;

            // Null entries are skipped by AddCurrency, and the call still returns true.
            foreach(Currency currency in collection)
            {
                this.AddCurrency(currency);
            }
            return true;
        }
        #endregion


        #region ProductMethods

        /// <summary>
        /// Adds a product to the inventory.
        /// </summary>
        /// <param name="p"></param>
        public virtual bool AddProduct(Product p)
        {
            // No duplicate check here either; FindProduct returns the first product with a given
            // id.
            if (p == null)
                return false;

            products.Add(p);
            return true;
        }

        /// <summary>
        /// Adds products to the inventory.
        /// </summary>
        /// <param name="collection"></param>
        public virtual bool AddProduct(IEnumerable<Product> collection)
        {
            if (collection == null)
                return false;

            // Null products are skipped silently. The result is true for any non-null collection.
            foreach(Product product in collection)
            {
                this.AddProduct(product);
            }
            return true;
        }

        /// <summary>
        /// Removes a product from the inventory.
        /// </summary>
        /// <param name="p"></param>
        public virtual bool RemoveProduct(Product p)
        {
            if (p == null)
                return false;

            // Removes only the first matching entry and returns false when none is present.
            return products.Remove(p);
        }

        /// <summary>
        /// Queries the inventory for a specified product id. 
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The product with the given id if it was found, else null.</returns>
        public virtual Product FindProduct(string id)
        {
            // Linear search by exact id, where the first match wins.
            foreach (Product product in m_products)
                if (product.id == id)
                    return product;
            return null;
        }

        /// <summary>
        /// Queries the inventory for a specified product id and returns that specified product.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Null if the specified product was not found, else returns the product with the given id.</returns>
        public virtual T FindProduct<T>(string id) where T : Product
        {
            Product product = FindProduct(id);
            // Returns null both when the id is missing and when the product is of another type.
            if (product is T)
            {
                return (T)product;
            }
            return null;
        }


        /// <summary>
        /// Gives a specific quantity of a specific Product or Currency to the account.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="quantity"></param>
        public virtual bool Give(Currency c, float quantity)
        {
            // The quantity is not checked here. Zero succeeds, and a negative amount lowers stock
            // with no floor.
            if (c == null)
                return false;

            c.stock += quantity;
            return true;
        }

        public virtual bool Give(string id, float quantity)
        {
            // Products are searched before currencies, so a product id hides a currency with the
            // same id.
            Product product = FindProduct(id);
            if (product != null)
            {
                return Give(product, quantity);
            }
            else
            {
                Currency currency = FindCurrency(id);
                if (currency != null)
                {
                    return Give(currency, quantity);
                }
            }
            return false;
        }


        public virtual bool Give(Product product, float quantity)
        {
            if (product == null)
                return false;
            // Zero is rejected for products, unlike for currencies. Negative amounts pass through.
            if (quantity == 0)
                return false;
            
            product.stock += quantity;
            return true;
        }

        /// <summary>
        /// Takes a specific quantity of a specific Product/Currency away from the account.
        /// Does not take if the specified account does not have enough
        /// of the specific product.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="quantity"></param>
        public virtual bool Take(Product product, float quantity)
        {
            if (product == null)
                return false;
            if (quantity == 0)
                return false;

            // A shortfall leaves stock untouched and returns false.
            if (product.stock < quantity)
                return false;

            product.stock -= quantity;

            if (product.stock <= 0 && product.equipped)
                Unequip(product);

            return true;
        }

        public virtual bool Take(Currency exchange, float quantity)
        {
            if (exchange == null)
                return false;

            // Zero passes Enough, so taking zero currency succeeds.
            if (this.Enough(exchange, quantity))
            {
                exchange.stock -= quantity;
                return true;
            }
            return false;
        }

        #endregion



        #region EquipMethods

        /// <summary>
        /// Stock equal to the quantity counts as enough.
        /// </summary>
        public virtual bool Enough(Currency exchange, float quantity)
        {
            if (exchange == null)
                return false;
            if (exchange.stock < quantity)
                return false;
            return true;
        }

        public virtual bool IsEquipped(Product t)
        {
            if (t == null)
                return false;
            // An item with no stock never reports as equipped, whatever its flag says.
            if (t.stock <= 0)
                return false;

            return t.equipped;
        }

        /// <summary> Equips the specified Product. </summary>
        public virtual bool Equip(Product t)
        {
            // Refuses items with no stock. Equipping one product does not unequip any other.
            if (t == null)
                return false;
            if (t.stock <= 0)
                return false;
                
            t.equipped = true;

            return true;
        }

        /// <summary> Unequips the specified Product. </summary>
        public virtual bool Unequip(Product t)
        {
            if (t == null)
                return false;
            // Works regardless of stock, so a flag left set on an empty item can still be cleared.
            if (!t.equipped)
                return false;
            
            t.equipped = false;

            return true;
        }
        #endregion

        /// <summary>
        /// Queries the inventory for a specified currency id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual Currency FindCurrency(string id)
        {
            // Returns the first currency with this exact id, or null.
            foreach (Currency c in m_currencies)
            {
                if (c.id == id)
                    return c;
            }

            return null;
        }
    }
}

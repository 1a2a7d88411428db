// Stand-in for Unity IAP (UnityEngine.Purchasing): the codeless IAP button, with a store that takes
// no payment, so a purchase always fails. Only a test's own call (IAPButton.PayForTest) makes
// purchases complete. UnityEngine.Purchasing.Security is only named by a using.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class IAPButton : MonoBehaviour
    {
        static bool paid;
        public string productId;
        public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>(), onPurchaseFailed = new UnityEvent<Product>();

        public static void PayForTest(bool pay) => paid = pay;

        void Awake() => GetComponent<Button>().onClick.AddListener(Purchase);

        void Purchase()
        {
            var product = new Product { definition = new ProductDefinition { id = productId } };
            Console.WriteLine("[Store] " + productId + (paid ? ": paid" : ": not paid"));
            (paid ? onPurchaseComplete : onPurchaseFailed).Invoke(product);
        }
    }
}

namespace UnityEngine.Purchasing.Security { public class CrossPlatformValidator { } }

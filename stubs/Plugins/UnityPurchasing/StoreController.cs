// Stand-in for Unity IAP's store controller and extensions: a purchase fails unpaid, unless a test set the next one paid; a restore finds nothing to restore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener _listener;
        private readonly List<Product> _pending = new List<Product>();
        private int _lastTransaction;

        public StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !StandardPurchasingModule.TakeNextPurchasePaid())
            {
                Debug.LogFormat("[IAP stand-in] purchase of {0} is not paid", product == null ? "null" : product.definition.id);
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            _lastTransaction++;
            var transactionId = "TEST-" + _lastTransaction;
            // The purchase is reported on a new Product, so the matching entry in products.all
            // keeps a null receipt and transaction id; in Unity IAP the event carries the
            // collection's own product, which then holds both.
            var purchased = new Product(product.definition, product.metadata, transactionId, MakeReceipt(transactionId));
            Debug.LogFormat("[IAP stand-in] purchase of {0} paid by the test, transaction {1}", product.definition.id, transactionId);
            if (_listener.ProcessPurchase(new PurchaseEventArgs(purchased)) == PurchaseProcessingResult.Pending)
                _pending.Add(purchased);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.LogFormat("[IAP stand-in] ConfirmPendingPurchase({0})", product == null ? "null" : product.transactionID);
            // Removal matches by reference, so only the Product instance that was passed to
            // ProcessPurchase clears its pending entry.
            _pending.Remove(product);
        }

        /// <summary>
        /// A receipt in the store's usual shape: the payload holds the purchase data, left empty
        /// here, and a signature that no real key made.
        /// </summary>
        private static string MakeReceipt(string transactionId)
        {
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transactionId +
                   "\",\"Payload\":\"{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"test-signature\\\"}\"}";
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[IAP stand-in] RestoreTransactions: nothing to restore");
            if (callback != null)
                callback(true);
        }
    }
}

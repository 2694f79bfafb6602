/*
 * Loads product lists from the product API and tracks which product is selected, publishing an
 * event after each change. Both loaders run inside RunAsync and return the lambda's value. They
 * publish ProductsLoaded after the response handler returns and before handing the products back.
 * Selecting a product replaces _state with a copy that holds the chosen product, then publishes
 * ProductSelected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Product;

namespace Evberel.ChannelPortal.Client.State.Product
{
    public class ProductService: ServiceBase<ProductState>
    {
        private readonly IEProductApi _eProductApi;
        private readonly ResponseHandler _responseHandler;


        public ProductService(GlobalServiceLayer serviceLayer, IEProductApi eProductApi, ResponseHandler responseHandler) : base(serviceLayer)
        {
            _eProductApi = eProductApi;
            _responseHandler = responseHandler;
        }

        public override System.Func<StoreState, ProductState> SetState
        {
            get { return storeState => _state with { StoreState = storeState }; }
        }
            
        public async Task<IEnumerable<ECategoryProductResponse>> GetCategoryProducts(string customerTradingEntityId)
        {
            return await RunAsync<IEnumerable<ECategoryProductResponse>>(async () =>
            {
                var products = await _responseHandler.HandleApiCall(_eProductApi.GetCategoryProducts(customerTradingEntityId));

                // Published after the products are received but before they are returned, so
                // subscribers are notified before the caller has the list.
                Publish(ProductEvents.ProductsLoaded);
                return products;
            });
        }

        public async Task<IEnumerable<EProductResponse>> GetManyProductsByIds(IEnumerable<int> productIds)
        {
            return await RunAsync<IEnumerable<EProductResponse>>(async () =>
            {
                var products = await _responseHandler.HandleApiCall(_eProductApi.GetManyEProductsByIds(productIds));

                Publish(ProductEvents.ProductsLoaded);
                return products;
            });
        }

        public async Task AssignSelectedProduct(EProductResponse product)
        {
            // Run is called synchronously, so this method does its work before returning and has
            // nothing to await.
            Run(() =>
            {
                // State is replaced before publishing, so subscribers handling ProductSelected
                // already see the new SelectedProduct.
                _state = _state with { SelectedProduct = product };
                Publish(ProductEvents.ProductSelected);
            });
        }
    }
}

// Contract of ProductsService, read off its implementation's public members.
using CustomerApp.Models;

namespace CustomerApp.Services.ProductsService;

public interface IProductsService
{
    List<Product> GetProducts(IList<string>? addons);
}

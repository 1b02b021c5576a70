/*
 * Turns a list of add-on identifier strings into Product entries for the add-ons it recognises.
 * Each of seven fixed keys is checked in turn, and each match adds one Product whose Name comes
 * from the matching ProductType's description. Unknown strings are ignored, and repeating a key in
 * the input still yields only one product for it.
 */
using CustomerApp.Enums;
using CustomerApp.Extensions;
using CustomerApp.Models;

namespace CustomerApp.Services.ProductsService;

public class ProductsService : IProductsService
{
    /// <summary>
    /// A null or empty list gives back an empty list, never null.
    /// </summary>
    public List<Product> GetProducts(IList<string>? addons)
    {
        var products = new List<Product>();
        if (addons is not null)
        {
            // The order of these checks sets the output order, not the input order: ["Tracker",
            // "vri"] yields VehicleShortfallInsurance first, then Tracker.
            if (addons.Contains("Aftercare-Warranty"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.AftercareWarranty.GetDescription(),
                    ProductType = ProductType.AftercareWarranty
                });
            }

            if (addons.Contains("Service-Plan"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.ServicePlan.GetDescription(),
                    ProductType = ProductType.ServicePlan
                });
            }

            // Keys need not resemble the enum name, so this mapping is the only link between the
            // two.
            if (addons.Contains("Autocare-Type"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.AutocareWarranty.GetDescription(),
                    ProductType = ProductType.AutocareWarranty
                });
            }

            if (addons.Contains("Dranoro"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.DranoroSupport.GetDescription(),
                    ProductType = ProductType.DranoroSupport
                });
            }

            if (addons.Contains("vri"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.VehicleShortfallInsurance.GetDescription(),
                    ProductType = ProductType.VehicleShortfallInsurance
                });
            }

            if (addons.Contains("Protect-Type"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.ProtectCarCare.GetDescription(),
                    ProductType = ProductType.ProtectCarCare
                });
            }

            if (addons.Contains("Tracker"))
            {
                products.Add(new Product()
                {
                    Name = ProductType.Tracker.GetDescription(),
                    ProductType = ProductType.Tracker
                });
            }
        }
        // A new list is built on every call.
        return products;
    }
}

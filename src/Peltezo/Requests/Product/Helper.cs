/*
 * Pushes a product record to the Peltezo product route and reads products back by guid.
 * CreateOrUpdate has _buildBody load the product with its group, material, category and measure
 * units and look up its productTaxInternationalNandina additional field. It maps these into a
 * Body, posts it, and stores the returned guid against the product id. Get fetches one product by
 * guid and throws on any status other than 200, while TryGet turns any exception from Get into
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CyroNor.Peltezo.Objects;
using CyroNor.Peltezo.Objects.Product;
using ERP.Database;
using ERP.Domain;
using ERP.Domain.ComboBoxItems;
using ERP.Domain.DatabaseContextManager;
using RestSharp;
using Body = CyroNor.Peltezo.Objects.Product.Body;

namespace CyroNor.Peltezo.Requests.Product
{
    public class Helper
    {
        #region Include
        /// <summary>
        /// Eager-load paths used by _buildBody; ProductGroup.Material feeds the finished-good
        /// check, and both measure units feed the unit-of-measure choice.
        /// </summary>
        public static List<string> DefaultIncludes => new List<string>
        {
            "ProductGroup.Material",
	        "ProductCategory",
            "MainMeasureUnit",
            "AlternativeMeasureUnit",
        };
        #endregion

        public static async Task<Response> CreateOrUpdate(int productId)
        {
            var request = new RestRequest(RoutesManager.Product, Method.Post);
            Body body;
            try
            {
                body = await _buildBody(productId);
            }
            catch (Exception ex)
            {
                // Builder errors are rethrown as PeltezoExceptions with their original entries
                // kept; any other exception becomes a single "Error Building Body" entry.
                if (ex is PeltezoExceptions)
                {
                    throw new PeltezoExceptions((ex as PeltezoExceptions).Exceptions);
                }
                throw new PeltezoExceptions("Error Building Body", ex.Message);
            }
            request.AddJsonBody(body);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            // Unlike the ingress helper, 409 Conflict is also accepted here, so a conflicting
            // product still goes on to the guid storage and the data check below.
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created &&
                response.StatusCode != HttpStatusCode.Conflict)
            {
                throw new PeltezoExceptions("Api Error", string.Format("{0} - {1} {2}", response.StatusCode, response.Content, response.StatusDescription));
            }

            if (response.Data != null)
            {
                BaseHelper.StoreGuid(productId, response.Data.guid, "Products");
            }
            if (response.Data == null)
            {
                throw new PeltezoExceptions("Response Data Error", string.Format("{0}", response.StatusCode));
            }

            return response.Data;
        }
        #region Build Body

        private static async Task<Body> _buildBody(int id)
        {
            using (var dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                var productQuery = dbContext.Products.Where(x => x.Id == id);

                foreach (var include in DefaultIncludes)
                {
                    productQuery = productQuery.Include(include);
                }

                var product = productQuery.Where(x => x.Id == id).FirstOrDefault();
                // Finished goods are sent with "lot" tracking, and every other material type with
                // "none".
                var isFinishedGood = product.ProductGroup.Material.ProductTypeId == ProductGroupProductTypes.FinishedGood;

                // Reads the value of the additional field named "productTaxInternationalNandina"
                // whose RecordId equals this product id; when there is no such field, an empty
                // string is sent.
                var nandina = dbContext.AdditionalFields.Where(x => x.RecordId == id && x.AdditionalFieldDefinition.Name == "productTaxInternationalNandina").Select(x => x.Value).FirstOrDefault();

                // name joins the three descriptions with single spaces and trims only the ends, so
                // Description1 "Tape", Description2 null and Description3 "Red" give "Tape  Red"
                // with two inner spaces. The "Packaging" business unit sends the alternative
                // measure unit's guid, and any other unit sends the main one.
                var body = new Body()
                {
                    guid = await BaseHelper.GetGuidFromId(product.Id, "Products"),
                    jalvovikId = string.Format("{0}-{1}", BaseHelper.GetBusinessUnit(), product.Id),

                    sku = product.Code.Trim(),
                    name = (product.Description1.Trim() + " " + product.Description2?.Trim() + " " + product.Description3?.Trim()).Trim(),
                    productTaxInternationalNandina = nandina ?? string.Empty,
                    productGroup = product.ProductGroup.Description.Trim(),
                    businessUnit = BaseHelper.GetBusinessUnit(),


                    unitOfMeasureGuid = BaseHelper.GetBusinessUnit() == "Packaging" ? BaseHelper.GetMeasureUnitGuid(product.AlternativeMeasureUnit.ExternalCode) : BaseHelper.GetMeasureUnitGuid(product.MainMeasureUnit.ExternalCode),
                    tracking = isFinishedGood ? "lot" : "none",
                    isMirrorProductNeeded = _isMirrorProduct(product.ProductGroup.Description),
                };

                return body;
            }
        }
        /// <summary>
        /// Exact, case-sensitive match of a group description against fifteen names; anything else,
        /// including a name with extra spaces, returns false. The caller passes the untrimmed
        /// description, while the productGroup field in the body is trimmed.
        /// </summary>
        private static bool _isMirrorProduct(string productGroupDescription)
        {
            switch (productGroupDescription)
            {
                case "Adhesivos": return true;
                case "Aditivo Tintas": return true;
                case "Barniz": return true;
                case "Insumos": return true;
                case "Insumos Serigráficos": return true;
                case "MATERIA PRIMA": return true;
                case "Materia Prima Digital": return true;
                case "MATERIA PRIMA KG- BOB": return true;
                case "Materia Prima Laminados": return true;
                case "Materia Prima Pliegos - KG": return true;
                case "Materia Prima Rollos": return true;
                case "Material de Embalaje": return true;
                case "Materiales": return true;
                case "Placa": return true;
                case "Tintas": return true;
                default: return false;
            }
        }
        #endregion

        public static async Task<Response> Get(string guid)
        {
            // The guid is appended to the product route with a trailing slash to address a single
            // product.
            var request = new RestRequest(RoutesManager.Product + guid + "/", Method.Get);

            var response = await PeltezoClient.Get().ExecuteAsync<Response>(request);
            // A non-200 status throws a plain Exception, not PeltezoExceptions, with the response
            // content in its message.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("Some Error Occured " + response.Content);
            }
            return response.Data;
        }
        public static async Task<Response> TryGet(string guid)
        {
            // Any exception from Get, such as one for a non-200 status, is swallowed and reported
            // as null.
            try
            {
                return await Get(guid);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

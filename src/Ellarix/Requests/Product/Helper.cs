/*
 * Upserts one product in the service. _buildBody loads the product with its group and material,
 * category, units, status and VAT, and maps them to the upsert payload. CreateOrUpdate posts that
 * payload and turns every failure into EllarixExceptions. The dispatch order helper calls this,
 * through Api, once for each row.
 */
using RestSharp;
using System;
using CyroNor.Ellarix.Objects.Product;
using System.Threading.Tasks;
using System.Linq;
using System.Data.Entity;
using ERP.Database;
using static CyroNor.Ellarix.Requests.RoutesManager;
using System.Collections.Generic;
using ERP.Domain;


namespace CyroNor.Ellarix.Requests.Product
{
    public class Helper
    {
        /// <summary>
        /// Each of these paths is dereferenced in the mapping, so a missing related record makes
        /// the build throw, which is reported as Error Building Body.
        /// </summary>
        public static List<String> DefaultIncludes => new List<String>{ "ProductGroup.Material" ,"ProductCategory","MainMeasureUnit", "AlternativeMeasureUnit", "ProductStatus", "Vat"};

        /// <summary>
        /// Every failure comes out as EllarixExceptions, so callers catch a single type.
        /// </summary>
        public static async Task<CyroNor.Ellarix.Objects.Product.Response> CreateOrUpdate(int productId)
        {
            var request = new RestRequest(RoutesManager.Product, Method.Post);

            Body body;

            try 
            {
                body = await _buildBody(productId);
            } 
            catch(Exception ex) 
            {
                if(ex is EllarixExceptions)
                    throw new EllarixExceptions((ex as EllarixExceptions).Exceptions);
                else 
                    throw new EllarixExceptions("Error Building Body", ex.Message);
            }            
            
            request.AddJsonBody(body);

            var result = await EllarixClient.Get().ExecuteAsync<CyroNor.Ellarix.Objects.Product.Response>(request);

            // Only 200 and 201 pass. After that, a body with result "error" fails with its
            // message, and a missing body fails with the status code.
            if (result.StatusCode != System.Net.HttpStatusCode.OK && result.StatusCode != System.Net.HttpStatusCode.Created)
                throw new EllarixExceptions("Api Error", $"{result.StatusCode} - {result.Content} {result.StatusDescription}");

            if (result.Data != null && result.Data.result == "error")
                throw new EllarixExceptions("Api Error", result.Data.message ?? "");

            if (result.Data == null)
                throw new EllarixExceptions("Response Data Error", $"{result.StatusCode}");

            return result.Data;
        }
        private static async Task<Body> _buildBody(int id)
        {
            using (ErpDatabaseContainer dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString)) 
            {
                var queryToProduct = dbContext.Products.Where(x => x.Id == id);

                foreach (string include in DefaultIncludes)
                    queryToProduct = queryToProduct.Include(include);
                    
                // An unknown id gives null here, and the first dereference below throws, which
                // CreateOrUpdate reports as Error Building Body.
                var product = queryToProduct.Where(x => x.Id == id).FirstOrDefault();

                int finishedGoodTypeId = ComboBoxItems.ProductGroupProductTypes.FinishedGood;
                // Lot detail is requested only for products whose material has the finished-good
                // type: detalla_lotes is then "S", and otherwise "N".
                bool isLotRequired = product.ProductGroup.Material.ProductTypeId == finishedGoodTypeId;

                // The article code joins the group's external code and the product code with a
                // slash, so "PT" and "0042" give "PT/0042". The group code also fills tipo_art and
                // grupo, and the category code fills rubro, subrubro and grp_imputa. activo
                // reflects whether the product's status is the default one.
                return new Body {
                    p_payload = new CyroNor.Ellarix.Objects.Product.PPayload()
                    {
                        cod_artic = product.ProductGroup.ExternalCode + "/" + product.Code,
                        descripcion = product.Description1,
                        activo = product.ProductStatus.IsDefault,
                        tipo_art = product.ProductGroup.ExternalCode,
                        rubro = product.ProductCategory.ExternalCode,
                        subrubro = product.ProductCategory.ExternalCode,
                        grupo = product.ProductGroup.ExternalCode,
                        um_stock = product.MainMeasureUnit.ExternalCode,
                        um_fact = product.AlternativeMeasureUnit.ExternalCode,
                        um_prod = product.MainMeasureUnit.ExternalCode,
                        detalla_lotes = isLotRequired ? "S" : "N", 
                        controla_existencia = true, 
                        grp_impuesto = product.Vat.ExternalCode,
                        grp_imputa = product.ProductCategory.ExternalCode,
                        concepto_imp = string.Empty,
                        observaciones = string.Empty
                    }
                };
            }
        }
    }
}

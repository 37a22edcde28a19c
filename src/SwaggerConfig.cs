/*
 * Sets up Swagger document generation and the Swagger UI for the Web API. Register declares one
 * API version, reads the XML comment files from the site folder, describes enums by name, and adds
 * the AddAuthorizationHeader operation filter. It also injects local styles and scripts into the
 * UI page. The nested filter classes each implement one Swashbuckle-style hook that edits
 * operations, schemas or the whole document as it is generated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Dispatcher;
using Swagger.Net.Annotations;
using Swagger.Net;
using System;
using System.Web.Http.Controllers;
using System.Reflection;
using Swagger.Net.Application;

namespace NorreLia.Net
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            Assembly thisAssembly = typeof(SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger(c =>
                    {
                        c.SingleApiVersion("v1", "NorreLia.Net");
                        // "*" lets pages from any origin fetch the generated document.
                        c.AccessControlAllowOrigin("*");
                        // Operation and model summaries appear only if the build writes its XML
                        // documentation files into the application base directory.
                        c.IncludeAllXmlComments(thisAssembly, AppDomain.CurrentDomain.BaseDirectory);
                        c.DescribeAllEnumsAsStrings();
                        //权限的设置
                        c.OperationFilter<AddAuthorizationHeader>();
                    })
                .EnableSwaggerUi(c =>
                    {
                        c.InjectStylesheetLocal(thisAssembly, "/Styles/Plugin/swagger-ui.css", "screen");
                        c.InjectJavaScriptLocal(thisAssembly, "/Scripts/plug/jquery-1.11.3.min.js", isCore: false, bodyInject: false);
                        c.InjectJavaScriptLocal(thisAssembly, "/Scripts/plug/Swaggers/swagger-ui-bundle.js", isCore: false, bodyInject: false); 
                        c.InjectJavaScriptLocal(thisAssembly, "/Scripts/plug/Swaggers/swagger-ui-standalone-preset.js", isCore: false, bodyInject: false);
                        c.InjectJavaScriptLocal(thisAssembly, "/Scripts/plug/Swaggers/swagger-ui-index.js", bodyInject: true);
                        c.SetValidatorUrl("https://online.swagger.io/validator");
                        c.UImaxDisplayedTags(100);
                        c.UIfilter("''"); 
                    });
        }


        /// <summary>
        /// Case-insensitive substring test on the route template. For example, target "V1" matches
        /// "api/v1/{controller}", but it would also match "api/v10/{controller}".
        /// </summary>
        public static bool ResolveVersionSupportByRouteConstraint(ApiDescription apiDesc, string targetApiVersion)
        {
            return apiDesc.Route.RouteTemplate.ToLower().Contains(targetApiVersion.ToLower());
        }


        /// <summary>
        /// Apply is empty, so this filter leaves the document unchanged.
        /// </summary>
        private class ApplyDocumentVendorExtensions : IDocumentFilter
        {
            public void Apply(SwaggerDocument swaggerDoc, SchemaRegistry schemaRegistry, IApiExplorer apiExplorer)
            {
            }

        }


        public class AssignOAuth2SecurityRequirements : IOperationFilter
        {
            /// <summary>
            /// Gathers the distinct role names from every Authorize attribute in the action's
            /// filter pipeline, split on commas, into one oauth2 requirement. For example, Roles
            /// "Admin,User" and "User" give the scopes Admin and User. An Authorize with no roles
            /// contributes an empty string, so the requirement is still added. Spaces are not
            /// trimmed, so "Admin, User" yields " User".
            /// </summary>
            public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
            {
                // Correspond each "Authorize" role to an oauth2 scope
                var scopes = apiDescription.ActionDescriptor.GetFilterPipeline()
                    .Select(filterInfo => filterInfo.Instance)
                    .OfType<AuthorizeAttribute>()
                    .SelectMany(attr => attr.Roles.Split(','))
                    .Distinct();

                if (scopes.Any())
                {
                    if (operation.security == null)
                        operation.security = new List<IDictionary<string, IEnumerable<string>>>();

                    var oAuthRequirements = new Dictionary<string, IEnumerable<string>> { { "oauth2", scopes } };

                    operation.security.Add(oAuthRequirements);
                }
            }
        }

        private class ApplySchemaVendorExtensions : ISchemaFilter
        {
            /// <summary>
            /// Sets sample values by property format: int32 gets 123 and double gets 9858.216.
            /// Properties with any other format, or none, keep their example.
            /// </summary>
            public void Apply(Schema schema, SchemaRegistry schemaRegistry, Type type)
            {
                if (schema.properties != null)
                {
                    foreach (KeyValuePair<string, Schema> entry in schema.properties)
                    {
                        switch (entry.Value.format)
                        {
                            case "int32":
                                entry.Value.example = 123;
                                break;

                            case "double":
                                entry.Value.example = 9858.216;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// token验证的方法
        /// </summary>
        public class AddAuthorizationHeader : IOperationFilter
        {
            public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
            {
                if (operation == null)
                    return;
                // The list is created when absent, so the header can be added even to operations
                // that have no other parameters.
                if (operation.parameters == null)
                {
                    operation.parameters = new List<Parameter>();
                }
                Parameter authParam = new Parameter()
                {
                    description = "Token",
                    @in = "header",
                    name = "Authorization",
                    required = true,
                    type = "string"
                };
                // Only the action method's own attributes are read, so an action marked
                // AllowAnonymous gets an optional header, while AllowAnonymous on a controller
                // leaves the header required.
                var actionAttributes = apiDescription.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>();
                if (actionAttributes.Any())
                {
                    authParam.required = false;
                }
                operation.parameters.Add(authParam);
            }
        }
    }
}

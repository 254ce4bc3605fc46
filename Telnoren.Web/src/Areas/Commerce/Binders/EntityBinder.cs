using System;
using Telnoren.IoC;
using System.Linq;
using System.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Binders
{
    /// <summary>
    /// Model binder that creates models through the IoC container and leaves properties named in
    /// SkipProperties unbound.
    /// </summary>
    public class EntityBinder : DefaultModelBinder
    {
        /// <summary>
        /// Overridden by subclasses to list property names to leave untouched; the base list is
        /// empty, so everything binds.
        /// </summary>
        protected virtual string[] SkipProperties
        {
            get
            {
                return new string[] { };
            }
        }
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // Falls back to the default creation when the container returns null for the type.
            var model = ObjectContainer.CreateInstance(modelType);
            if (model == null)
            {
                return base.CreateModel(controllerContext, bindingContext, modelType);
            }
            return model;
        }

        protected override void BindProperty(ControllerContext controllerContext, ModelBindingContext bindingContext, System.ComponentModel.PropertyDescriptor propertyDescriptor)
        {
            // Compared by DisplayName, so a display-name attribute on a property changes which
            // name has to be listed.
            if (!SkipProperties.Contains(propertyDescriptor.DisplayName))
            {
                // The metadata of a created model lists the public properties of its class, the
                // properties bound are those of the interface asked for: a member the class
                // implements explicitly (e.g. IOrder.OrderItems, or ITax.SubTaxes beside a public
                // SubTaxes of another type) takes its metadata from the interface.
                ModelMetadata metadata;
                if (!bindingContext.PropertyMetadata.TryGetValue(propertyDescriptor.Name, out metadata)
                    || metadata.ModelType != propertyDescriptor.PropertyType)
                {
                    var model = bindingContext.Model;
                    bindingContext.PropertyMetadata[propertyDescriptor.Name] = ModelMetadataProviders.Current
                        .GetMetadataForProperty(() => propertyDescriptor.GetValue(model), bindingContext.ModelType, propertyDescriptor.Name);
                }
                base.BindProperty(controllerContext, bindingContext, propertyDescriptor);
            }
        }

        /// <summary>
        /// Also checked here so a value reaching SetProperty by another path still leaves a skipped
        /// property unchanged.
        /// </summary>
        protected override void SetProperty(ControllerContext controllerContext, ModelBindingContext bindingContext, System.ComponentModel.PropertyDescriptor propertyDescriptor, object value)
        {
            if (!SkipProperties.Contains(propertyDescriptor.DisplayName))
            {
                base.SetProperty(controllerContext, bindingContext, propertyDescriptor, value);
            }
        }
    }
}

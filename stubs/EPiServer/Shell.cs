// Stand-in for the EPiServer CMS host (not the real product): the EPiServer.Shell and
// EPiServer.Cms.Shell UI types (REST stores, editor metadata, selection factories, UI descriptors,
// components, content queries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;
using Newtonsoft.Json;

namespace EPiServer.Shell
{
    public abstract class UIDescriptor
    {
        public virtual string DefaultView { get; set; }

        public virtual IEnumerable<string> DisabledViews { get; set; }
    }

    public class UIDescriptor<T> : UIDescriptor
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UIDescriptorRegistrationAttribute : Attribute
    {
    }

    /// <summary>Names of the views of the CMS edit UI.</summary>
    public static class CmsViewNames
    {
        public const string OnPageEditView = "onpageedit";
        public const string AllPropertiesView = "formedit";
    }
}

namespace EPiServer.Shell.Services.Rest
{
    /// <summary>Names the REST store a controller serves.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RestStoreAttribute : Attribute
    {
        public RestStoreAttribute(string storeName)
        {
            StoreName = storeName;
        }

        public string StoreName { get; }
    }

    /// <summary>A REST store's answer: Data written to the response as JSON.</summary>
    public class RestResult : ActionResult
    {
        public object Data { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            response.ContentType = "application/json";
            response.Write(JsonConvert.SerializeObject(Data));
        }
    }

    public class SortColumn
    {
        public string ColumnName { get; set; }
        public bool SortDescending { get; set; }
    }

    public abstract class RestControllerBase : Controller
    {
        protected virtual RestResult Rest(object data)
        {
            return new RestResult { Data = data };
        }
    }
}

namespace EPiServer.Shell.ObjectEditing
{
    /// <summary>Editor metadata of one property, handed to selection factories.</summary>
    public class ExtendedMetadata
    {
        public string PropertyName { get; set; }
        public object Model { get; set; }
        public IEnumerable<Attribute> Attributes { get; set; } = new Attribute[0];
    }

    public interface ISelectItem
    {
        string Text { get; }
        object Value { get; }
    }

    public class SelectItem : ISelectItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
    }

    /// <summary>Sets the editor descriptor class of a property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorDescriptorAttribute : Attribute
    {
        public Type EditorDescriptorType { get; set; }
    }

    public interface ISelectionFactory
    {
        IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SelectOneAttribute : Attribute
    {
        public Type SelectionFactoryType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SelectManyAttribute : Attribute
    {
        public Type SelectionFactoryType { get; set; }
    }
}

namespace EPiServer.Shell.ObjectEditing.EditorDescriptors
{
    public class EditorDescriptor
    {
        public string ClientEditingClass { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EditorDescriptorRegistrationAttribute : Attribute
    {
        public Type TargetType { get; set; }
        public string UIHint { get; set; }
    }
}

namespace EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors
{
    /// <summary>Edits a list property as a list of T items.</summary>
    public class CollectionEditorDescriptor<T> : EPiServer.Shell.ObjectEditing.EditorDescriptors.EditorDescriptor
    {
        public CollectionEditorDescriptor()
        {
            ClientEditingClass = "epi-cms/contentediting/editors/CollectionEditor";
        }
    }
}

namespace EPiServer.Shell.ViewComposition
{
    /// <summary>Places a widget in a plug-in area of the edit UI.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentAttribute : Attribute
    {
        public string Categories { get; set; }
        public string PlugInAreas { get; set; }
        public string Title { get; set; }
        public string WidgetType { get; set; }
        public int SortOrder { get; set; }
        public string Description { get; set; }
    }
}

namespace EPiServer.Shell.ContentQuery
{
    /// <summary>What the edit-mode UI passes a content query: the content it is run for.</summary>
    public class ContentQueryParameters
    {
        public ContentReference ReferenceId { get; set; }
    }

    public interface IContentQuery
    {
        string Name { get; }
        IEnumerable<IContent> ExecuteQuery(ContentQueryParameters parameters);
    }

    public interface IContentQueryHelper
    {
    }

    /// <summary>The host's helper for content queries; the add-on's query calls none of its members.</summary>
    public class ContentQueryHelper : IContentQueryHelper
    {
    }
}

namespace EPiServer.Shell.Search
{
    public class SearchProvidersManager
    {
    }
}

namespace EPiServer.Cms.Shell.UI.Rest.ContentQuery
{
    using EPiServer.Shell.ContentQuery;

    public abstract class ContentQueryBase : IContentQuery
    {
        protected ContentQueryBase(IContentRepository contentRepository, IContentQueryHelper queryHelper)
        {
        }

        public abstract string Name { get; }

        public virtual IEnumerable<IContent> ExecuteQuery(ContentQueryParameters parameters)
        {
            return GetContent(parameters).ToList();
        }

        protected abstract IEnumerable<IContent> GetContent(ContentQueryParameters parameters);
    }
}

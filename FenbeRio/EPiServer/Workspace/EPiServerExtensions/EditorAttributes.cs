using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using EPiServer.Shell.ObjectEditing;

namespace FenbeRio.EPiServer.Workspace.EPiServerExtensions
{
    /// <summary>A one-choice editor whose choices come from SelectionFactoryType.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SelectOneExAttribute : SelectOneAttribute
    {
    }

    /// <summary>The choices of SelectionFactoryType shown as a group of radio buttons.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SelectRadioGroupAttribute : SelectOneAttribute
    {
    }

    /// <summary>Refuses a list of analysis codes with more items than the given number.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MaxAnalysisCodeItemsAttribute : ValidationAttribute
    {
        private readonly int _maxItems;

        public MaxAnalysisCodeItemsAttribute(int maxItems)
            : base("No more than {0} analysis codes can be set.")
        {
            _maxItems = maxItems;
        }

        public override bool IsValid(object value)
        {
            var items = value as ICollection;
            return items == null || items.Count <= _maxItems;
        }

        public override string FormatErrorMessage(string name)
        {
            return string.Format(ErrorMessageString, _maxItems);
        }
    }
}

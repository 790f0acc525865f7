/*
 * Picks the WPF editor template for a parameter item from its EditStyle. Each of the five styles
 * maps to the template property of the same name, which is assigned in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Draverio.DALVATO.Shell
{
    public class DALVATOInputDataSelector : DataTemplateSelector
    {
        public DataTemplate ReadOnly { get; set; }
        public DataTemplate NotInitialize { get; set; }
        public DataTemplate Int { get; set; }
        public DataTemplate Float { get; set; }
        public DataTemplate Selection { get; set; }

        public override DataTemplate SelectTemplate(object _item, DependencyObject container)
        {
            if (_item is DALVATOAttributeParamsItem)
            {
                switch (((DALVATOAttributeParamsItem)_item).EditStyle)
                {
                    case Enum_DALVATOEditStyle.ReadOnly:
                        return ReadOnly;
                    case Enum_DALVATOEditStyle.NotInitialize:
                        return NotInitialize;
                    case Enum_DALVATOEditStyle.Int:
                        return Int;
                    case Enum_DALVATOEditStyle.Float:
                        return Float;
                    case Enum_DALVATOEditStyle.Selection:
                        return Selection;
                    default:
                        // An unrecognized style yields no template rather than a fallback.
                        return null;
                }
            }
            // Objects that are not parameter items go to the base selector.
            return base.SelectTemplate(_item, container);
        }
    }
}

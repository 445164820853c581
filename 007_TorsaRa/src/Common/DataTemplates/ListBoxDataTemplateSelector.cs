/*
 * Five DataTemplateSelector subclasses choose a DataTemplate for each item a WPF items control
 * shows. Two branch on a KeyMappingBean's MapType, one on a TypeName property found by reflection,
 * one on a macro action's IsFirst flag and one on a picture model's Type string. Templates are
 * settable properties that whoever creates the selector must assign; an unassigned one returns
 * null.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using LibCommon.Model.GamepadConfigBean;

namespace TorsaRa.Common.DataTemplates
{
    class KeysContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate KeyContentTemplate { get; set; }
        public DataTemplate KeyboardMouContentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is KeyMappingBean)
            {
                // The negated test is true for KEY_AND_MOUSE_MAP or MACRO_KEY_AND_MOUSE_MAP, and
                // the OR adds CANCEL_MAP; those three get KeyContentTemplate. Example:
                // MACRO_KEY_AND_MOUSE_MAP makes the inner AND false, so the negation is true.
                if (!((item as KeyMappingBean).MapType != KeyMapType.KEY_AND_MOUSE_MAP
                    && (item as KeyMappingBean).MapType != KeyMapType.MACRO_KEY_AND_MOUSE_MAP)
                    || (item as KeyMappingBean).MapType == KeyMapType.CANCEL_MAP)
                    return KeyContentTemplate;
                else
                    if((item as KeyMappingBean).MapType == KeyMapType.MACRO_KEY_MAP
                    || (item as KeyMappingBean).MapType == KeyMapType.KEY_MAP)
                    return KeyboardMouContentTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }

    public class KeysTemplateSelector : DataTemplateSelector
    {
        public DataTemplate KeyListTemplate { get; set; }
        public DataTemplate KeyboardTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item is KeyMappingBean)
            {
                // Same split as above: the three key-and-mouse or cancel types give
                // KeyListTemplate, MACRO_KEY_MAP and KEY_MAP give KeyboardTemplate, anything else
                // goes to the base.
                if (!((item as KeyMappingBean).MapType != KeyMapType.KEY_AND_MOUSE_MAP
                    && (item as KeyMappingBean).MapType != KeyMapType.MACRO_KEY_AND_MOUSE_MAP)
                    ||(item as KeyMappingBean).MapType == KeyMapType.CANCEL_MAP)
                    return KeyListTemplate;
                else
                    if((item as KeyMappingBean).MapType == KeyMapType.MACRO_KEY_MAP
                    || (item as KeyMappingBean).MapType == KeyMapType.KEY_MAP)
                    return KeyboardTemplate;
            }
            
            return base.SelectTemplate(item, container);
        }
    }

    public class ListBoxDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Template1 { get; set; }
        public DataTemplate Template2 { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Looks up a public property named exactly "TypeName" by reflection, so any item type
            // that has one works.
            Type type = item.GetType();
            String value = null;
            foreach (PropertyInfo pinfo in type.GetProperties())
            {
                if (pinfo.Name == "TypeName")
                {
                    value = pinfo.GetValue(item,null).ToString();
                    break;
                }
            }
            // Matching is case-sensitive; any other value, or an item without TypeName (value
            // stays null), returns null.
            switch (value)
            {
                case "txt":
                    return Template1;
                case "color":
                    return Template2;
                default:
                    return null;
            }

        }
    }

    public class MacroListDataTemplateSelector:DataTemplateSelector
    {
        public DataTemplate FirstTemplate{ get; set; }
        public DataTemplate OtherTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything other than a MacroNewActionBean with IsFirst true, null included, gets
            // OtherTemplate; this selector never defers to the base.
            if(item is MacroNewActionBean 
                && (item as MacroNewActionBean).IsFirst == true)
                return FirstTemplate;
            else
                return OtherTemplate;
        }
    }

    public class PicDataTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _jpgTemplate = null;
        private DataTemplate _gifTemplate = null;

        public DataTemplate JpgTemplate
        {
            get => _jpgTemplate;
            set => _jpgTemplate = value;
        }

        public DataTemplate GifTemplate
        {
            get => _gifTemplate;
            set => _gifTemplate = value;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is LibCommon.Model.ScreenPicModel)
                return (item as LibCommon.Model.ScreenPicModel).Type == "jpg" ? JpgTemplate : GifTemplate;

            return base.SelectTemplate(item, container);
        }
    }
}

// Stand-in for the maker's framework (TraderX.Core), which can't be had: the editable schema of a layout
// component, and one entry of a page layout as the back end returns it.
namespace TraderX.Core.ContentManagement.Shared.Models;

public enum PropertyType
{
    Single,
    Many,
    List,
    Text
}

public enum PropertyValueType
{
    String,
    Object,
    Bool
}

public class ComponentProperty
{
    public string Name { get; set; }
    public PropertyType Type { get; set; }
    public PropertyValueType ValueType { get; set; }
    public Dictionary<string, string> Attributes { get; set; }
    public Dictionary<object, object> Values { get; set; }
    public List<ComponentProperty> Properties { get; set; }
}

/// <summary>
/// ComponentName is the type name of a registered ILayoutComponent; Model is its JSON.
/// </summary>
public class LayoutEntry
{
    public string ComponentName { get; set; }
    public string Model { get; set; }
}

namespace Evberel.ChannelPortal.Components.Client;

/// <summary>
/// Text styles. The names after Label3 are other names callers use for the same styles.
/// </summary>
public enum Typography
{
    Display1,
    Display2,
    Header1,
    Header2,
    Subheading1,
    Subheading2,
    Body,
    Label1,
    Label2,
    Label3,
    H3 = Header1,
    H4 = Header2,
    H5 = Subheading1,
    H6 = Subheading2,
    Heading = Header1,
    Heading4 = Header2,
    Subtitle = Subheading1,
    Subtitle1 = Subheading1,
    Subtitle2 = Subheading2,
    Body1 = Body,
    Body2 = Body,
    Medium = Body,
    Caption = Label3,
    caption = Label3,
    Small = Label3,
    Label = Label1,
}

public enum Variant
{
    Primary,
    Secondary,
    Tertiary,
    Text,
    Link,
    Filled,
    Outlined,
}

public enum ButtonType
{
    Button,
    Submit,
    Reset,
    Regular = Button,
    Primary = Button,
}

public enum ButtonSize
{
    Medium,
    Small,
    Large,
}

public enum BannerVariant
{
    Error,
    Success,
    Warning,
    Info,
    Information = Info,
}

public enum ChipStatus
{
    None,
    New,
    Draft,
    PaymentRequired,
    Invoiced,
    Cancelled,
    CancellationFee,
    Disabled,
    UnKnown,
}

public enum ChipSize
{
    Medium,
    Small,
}

public enum EditorSize
{
    Medium,
    Small,
}

public enum IconPosition
{
    Start,
    End,
    Right = End,
}

public enum DropdownDirection
{
    Bottom,
    Top,
    Left,
    Right,
}

/// <summary>
/// Raised by QuantityInput when a step would go past a limit: Zero when it would go below zero,
/// Min and Max for the given limits.
/// </summary>
public enum QuantityExceededEvent
{
    Zero,
    Min,
    Max,
}

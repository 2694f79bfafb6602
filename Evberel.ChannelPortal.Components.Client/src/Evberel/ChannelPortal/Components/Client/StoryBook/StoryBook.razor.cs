/*
 * Renders a single page at /storybook that shows each shared UI control in several states,
 * building the render tree by hand on RenderTreeBuilder instead of from markup. BuildRenderTree
 * lays out a title bar and one titled card per control, and hands each card a Render* method as
 * its content. Those methods build their controls through small static helpers; each helper takes
 * a starting sequence number and uses a fixed block of numbers after it. The form sections bind
 * controls to the example model objects held in fields, so edits write back to those objects and
 * re-render the page through EventCallbacks that have this component as receiver. The theme field,
 * flipped by the title-bar button, picks which block of CSS custom properties is appended after
 * the page, while the banner and modal buttons call the banner and modal services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Evberel.ChannelPortal.Components.Client.Components.Helpers;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.Components.Shared.Controls.FormElements;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Evberel.ChannelPortal.Components.Client.StoryBook;

[Route("/storybook")]
[Layout(typeof(EmptyLayout))]
public partial class StoryBook : ComponentBase
{
    /// <summary>
    /// Valueless attribute added to every element this class opens itself with OpenElement, and
    /// also written by hand into each literal markup string. It is the attribute Blazor CSS
    /// isolation uses to scope this component's styles, so a change has to be made here and in
    /// every markup string in the class.
    /// </summary>
    private const string CssScope = "b-9k5zyv35q1";

    /// <summary>
    /// Logo markup given to both navigation bars; its svg and path elements carry the same scope
    /// attribute as CssScope.
    /// </summary>
    private const string LogoMarkup =
        "<svg height=\"30\" width=\"30\" xmlns=\"http://www.w3.org/2000/svg\" xml:space=\"preserve\" viewBox=\"0 0 122.88 96.84\" b-9k5zyv35q1><path fill=\"white\" fill-rule=\"evenodd\" d=\"M31.96 0c14.08 0 26.03 12.61 30.29 30.11a66.75 66.75 0 0 0-3.15 2.95c-9.36 9.36-15.11 20.63-16.82 31.26-1.2 7.41-.44 14.53 2.38 20.54a25.34 25.34 0 0 1-8.69 3.29c5.92-23.37 3.06-34.99-1.37-45.75C30.31 31.98 24.49 20.81 31.06.01l.9-.01zm83.61 26.95c12.48 12.48 8.59 36.61-8.69 53.89-15.95 15.95-37.730 20.49-50.8 11.29 20.71-12.34 26.9-22.58 31.38-33.32 4.33-10.4 8.12-22.42 27.47-32.47l.64.61zM53.98 90.46c-.34-.3-.67-.61-.99-.93-12.48-12.48-8.59-36.61 8.69-53.89 16.28-16.28 38.63-20.67 51.6-10.7-20.75 10.48-26.36 19.28-30.92 30.23-4.28 10.26-8.91 23.41-28.38 35.29zm-20.67-2c-.45.03-.9.04-1.35.04C14.31 88.5 0 68.69 0 44.25 0 21.23 12.7 2.31 28.93.2c-7.27 22.08-5.01 32.270-.5 43.23 4.23 10.29 10.25 22.86 4.88 45.03z\" clip-rule=\"evenodd\" b-9k5zyv35q1></path></svg>";

    /// <summary>
    /// The icon constants hold only path elements and are passed as the Markup or Icon parameter of
    /// Icon, IconButton and TextInput. This one is used by the sign-in text and by both icon
    /// buttons.
    /// </summary>
    private const string PersonIconMarkup =
        "<path fill=\"currentColor\" fill-rule=\"evenodd\" d=\"M12 12c3 0 5-2 5-5s-2-5-5-5-5 2-5 5 2 5 5 5ZM3 22c0-5 4-8 9-8s9 3 9 8H3Z\" clip-rule=\"evenodd\"/>";

    /// <summary>
    /// Shared by both fields of the icon text-field section, one with the icon at the start and one
    /// at the end.
    /// </summary>
    private const string SearchIconMarkup =
        "<path fill=\"currentColor\" d=\"M16.781 15.678h.326l6.397 6.397a1.01 1.01 0 0 1-1.43 1.429l-6.455-6.456-.124-.125-.14.108a9.4 9.4 0 1 1 1.676-1.675l-.25.322ZM9.601 17A7.4 7.4 0 1 0 9.6 2.2a7.4 7.4 0 0 0 0 14.8Z\" />";

    /// <summary>
    /// Used only as the close icon in the coffee card title, drawn by an IconButton of size 20.
    /// </summary>
    private const string CloseIconMarkup =
        "<path fill=\"currentColor\" d=\"M24 12a12 12 0 1 1-24 0 12 12 0 0 1 24 0ZM8.031 6.969a.751.751 0 1 0-1.062 1.062L10.939 12l-3.97 3.969a.75.75 0 1 0 1.062 1.062L12 13.061l3.969 3.97a.752.752 0 0 0 1.062-1.062L13.061 12l3.97-3.969a.753.753 0 0 0-.244-1.225.751.751 0 0 0-.818.163L12 10.939 8.031 6.97Z\"/>";

    /// <summary>
    /// Drawn beside the first radio card option.
    /// </summary>
    private const string CreditCardIconMarkup =
        "<path fill=\"currentColor\" d=\"M22.096 0H.845C.393 0 .028.386.028.864v4.318h22.885V.864c0-.478-.365-.864-.817-.864ZM.028 18.136c0 .478.365.864.817.864h21.25c.453 0 .818-.386.818-.864V7.556H.028v10.58Zm14.788-4.965c0-.12.092-.216.205-.216h4.214c.112 0 .204.097.204.216v1.943a.21.21 0 0 1-.204.215H15.02a.21.21 0 0 1-.205-.215V13.17Z\" />";

    /// <summary>
    /// Drawn beside the second radio card option.
    /// </summary>
    private const string MoneyIconMarkup =
        "<path fill=\"currentColor\" d=\"M12 24C5.372 24 0 18.628 0 12S5.372 0 12 0s12 5.372 12 12-5.372 12-12 12Zm0-17.092L6.908 12 12 17.092 17.092 12 12 6.908Z\" />";

    /// <summary>
    /// Card body text shared by the mocha card in the card section and by the first accordion item.
    /// </summary>
    private const string MochaText =
        "Although a mocha is often interpreted differently across the world, the basis is that a shot of espresso is combined with a chocolate powder or syrup, followed by milk or cream. It is a variant of a latte, in the sense that it is often 1/3 espresso and 2/3 steamed milk";

    /// <summary>
    /// Used in the first panel of both tab examples, each time followed by FreeShuttleText.
    /// </summary>
    private const string ShuttleNewsText =
        "We're back and bringing you some extra vertical with the addition of Upper Rude Rock starting from December 11th.";

    private const string FreeShuttleText =
        "Includes one free shuttle from any of our bike shuttle pick up points.";

    /// <summary>
    /// Model for the text-field form, whose data annotations drive the validation there. These
    /// objects live as long as the component, so values typed into a section survive re-renders.
    /// </summary>
    public StoryBookClassExample _example = new();
    /// <summary>
    /// Model for the icon text-field form, where both fields write to its single SearchTerm.
    /// </summary>
    public SearchTextInputExample _searchExample = new();
    /// <summary>
    /// Model for the checkbox form, with one nullable flag per checkbox.
    /// </summary>
    public CheckboxExample _checkboxExample = new();
    /// <summary>
    /// Value of the chosen radio card option. It is null until one is picked, so no option starts
    /// selected.
    /// </summary>
    public string? _selectedRadioItem;
    /// <summary>
    /// Id of the chosen advanced dropdown item. While it is null it matches no item, because every
    /// item has a non-null Id.
    /// </summary>
    public Guid? _selectedId;

    /// <summary>
    /// Items get fresh Guids each time the component is created, so a selection by Id holds only
    /// for this instance.
    /// </summary>
    public List<DropdownItemExample> _dropdownItems = new()
    {
        new DropdownItemExample { Id = Guid.NewGuid(), Name = "Blaise Bloggs" },
        new DropdownItemExample { Id = Guid.NewGuid(), Name = "Demi Dingo" },
        new DropdownItemExample { Id = Guid.NewGuid(), Name = "Felix Fox" },
        new DropdownItemExample { Id = Guid.NewGuid(), Name = "Nancy Nuthatch" }
    };

    /// <summary>
    /// Only 1 and 2 are used: SwitchColors flips between them, and BuildRenderTree writes one style
    /// block for each.
    /// </summary>
    private int _currentTheme = 1;
    /// <summary>
    /// Two-way bound to the promo code control through its Value and ValueChanged parameters.
    /// </summary>
    private string? _promoCode;


    /// <summary>
    /// Any value other than 1 goes to 1, so the field stays within the two themes the render switch
    /// knows. The button's EventCallback re-renders the page afterwards, and that render swaps the
    /// style block.
    /// </summary>
    private void SwitchColors()
    {
        if (_currentTheme == 1)
            _currentTheme = 2;
        else
            _currentTheme = 1;
    }

    /// <summary>
    /// The returned task is discarded, so the click handler returns as soon as the banner is
    /// requested. The error banner and the info modal work the same way.
    /// </summary>
    private void OpenSuccessBanner()
    {
        // The 10000 ms matches the "Timeout of 10 Secs" text; the error banner uses the default
        // time.
        _ = BannerService.Open(new BannerRequest("Success Banner With Timeout of 10 Secs", BannerVariant.Success,
            10000));
    }

    private void OpenErrorBanner()
    {
        _ = BannerService.Open("Snap. Something has gone wrong.", BannerVariant.Error);
    }

    /// <summary>
    /// The dictionary keys name parameters of the modal component, here Content. This modal passes
    /// a title and true for both flags, which the two action modals set differently.
    /// </summary>
    private void OpenInfoModal() => _ = ModalService.Open(new ModalRequest(typeof(InfoModal), "Info", true, true,
        new Dictionary<string, object> { { "Content", "Awesome modal content" } }));
    /// <summary>
    /// The handler is async void, so the click returns at once and the rest of the method runs when
    /// the modal closes.
    /// </summary>
    private async void OpenActionModal()
    {
        // The close button is turned off, so the two actions are the ways out shown here: the
        // action closes with a result, Cancel without.
        var result = await ModalService.Open(new ModalRequest(typeof(ActionModal), null, false, true, new Dictionary<string, object>
        {
            { "Title", "Action" },
            { "Content", "Awesome modal content" },
            { "ActionText", "Right On!" }
        }));
        // A null result, or one with Cancelled true, prints Close modal; only Cancelled false
        // prints Do magic. For example, with a null result, null?.Cancelled is null, and null ==
        // false is false.
        Console.WriteLine(result?.Cancelled == false ? "Do magic" : "Close modal");
    }
    /// <summary>
    /// The result is awaited but not read, so once the modal closes Do magic is written however it
    /// was closed.
    /// </summary>
    private async void OpenRequiredModal()
    {
        // The heading says the modal cannot be closed before acting: it has no close button,
        // ignores Escape and backdrop clicks, and its single action is the way out.
        await ModalService.Open(new ModalRequest(typeof(ActionModal), null, false, false, new Dictionary<string, object>
        {
            { "Title", "Required" },
            { "Content", "You need to do something before you can close me!" },
            { "ActionText", "Done and complete" },
            { "HideCancel", true }
        }));
        Console.WriteLine("Do magic");
    }

    /// <summary>
    /// Sequence numbers must stay the same for each code position from one render to the next,
    /// because Blazor's diff matches frames by them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The Bitter font is loaded on every render, but only theme 2 refers to it through
        // --evberel-font-family.
        builder.AddMarkupContent(0, "<link href=\"https://fonts.googleapis.com/css2?family=Bitter:wght@400;500;700&display=swap\" rel=\"stylesheet\" b-9k5zyv35q1>");
        // Hides any element named trader-edit-tools while this page is rendered, because the style
        // block is part of the page output.
        builder.AddMarkupContent(1, "<style b-9k5zyv35q1>\r\n    trader-edit-tools {\r\n        display: none;\r\n    }\r\n</style>");

        // Both divs close after the last section, so both wrap every section. The theme style
        // block is added after them.
        OpenDiv(builder, 2, "story-book");
        // OpenDiv reserves three numbers, hence 2, then 5, then 8. AddText reserves four, so the
        // button follows at 12 and the next div at 15.
        OpenDiv(builder, 5, "story-book__title");
        AddText(builder, 8, "Story Book", Typography.Display1);
        // SwitchColors runs through an EventCallback with this page as receiver, so the page
        // re-renders after the click and picks up the new theme.
        AddActionButton(builder, 12, "Switch Theme", SwitchColors);
        builder.CloseElement();

        // Each section goes into its own region, so the numbers 20 to 45 only need to differ from
        // one another, and each section's content numbers itself from 0.
        OpenDiv(builder, 15, "flex-d flex-w-gap");
        AddSection(builder, 20, "Typography", RenderTypography);
        AddSection(builder, 21, "Navigation Menu", RenderNavigation);
        AddSection(builder, 22, "Buttons", RenderButtons);
        AddSection(builder, 23, "Small Buttons", RenderSmallButtons);
        AddSection(builder, 24, "Checkboxes", RenderCheckboxes);
        AddSection(builder, 25, "Toggle", RenderToggles);
        AddSection(builder, 26, "Radios", RenderRadios);
        AddSection(builder, 27, "Navigation Tabs", RenderTabs);
        AddSection(builder, 28, "Text Fields & Dropdowns", RenderTextFields);
        AddSection(builder, 29, "Text Field Icon Support", RenderIconTextFields);
        AddSection(builder, 30, "Stepper", RenderSteppers);
        AddSection(builder, 31, "Product Card Tag", RenderProductCardTag);
        AddSection(builder, 32, "Banner", RenderBanners);
        AddSection(builder, 33, "Modal", RenderModals);
        AddSection(builder, 34, "Icon Button", RenderIconButtons);
        AddSection(builder, 35, "Text Button", RenderTextButton);
        AddSection(builder, 36, "Info Button", RenderInfoButtons);
        AddSection(builder, 37, "Quantity Editor", RenderQuantityEditors);
        AddSection(builder, 38, "Divider", RenderDividers);
        AddSection(builder, 39, "Promo Code", RenderPromoCode);
        // The last argument becomes the Class of the section title Text; only this section and the
        // card section pass one.
        AddSection(builder, 40, "Quantity Stepper", RenderQuantitySteppers, "p-0");
        AddSection(builder, 41, "Card", RenderCards, "p-0");
        AddSection(builder, 42, "Loading Bar", RenderLoadingBar);
        AddSection(builder, 43, "Advanced Dropdown", RenderAdvancedDropdown);
        AddSection(builder, 44, "Radio Card Select", RenderRadioCards);
        AddSection(builder, 45, "Accordion", RenderAccordion);
        // Closes the section wrapper, then the story-book div opened at 2.
        builder.CloseElement();
        builder.CloseElement();

        // Each theme uses its own sequence number, 50 or 51, so switching themes replaces the
        // style block instead of patching its text. A theme value other than 1 or 2 would add no
        // block.
        switch (_currentTheme)
        {
            case 1:
                builder.AddMarkupContent(50, "<style b-9k5zyv35q1>\r\n" +
                    "    :root {\r\n" +
                    "        --evberel-primary-800: #8c1616;\r\n" +
                    "        --evberel-primary-400: #e92424;\r\n" +
                    "        --evberel-primary-200: #fb6b6b;\r\n" +
                    "        --evberel-primary-50: #f49292;\r\n" +
                    "        --evberel-primary-20: #fff5f5;\r\n" +
                    "    }\r\n" +
                    "</style>");
                break;
            case 2:
                // Theme 2 also sets the secondary colours, the font, label and subheading weights,
                // button padding and border radius. Theme 1 sets only the primary colours and adds
                // none of these.
                builder.AddMarkupContent(51, "<style b-9k5zyv35q1>\r\n" +
                    "    :root {\r\n" +
                    "        --evberel-primary-800: #383800;\r\n" +
                    "        --evberel-primary-400: #616200;\r\n" +
                    "        --evberel-primary-200: #CECF53;\r\n" +
                    "        --evberel-primary-50: #F6F7C5;\r\n" +
                    "        --evberel-primary-20: #fefef3;\r\n" +
                    "        --evberel-secondary-800: #373715;\r\n" +
                    "        --evberel-secondary-400: #606042;\r\n" +
                    "        --evberel-secondary-200: #CFCFA8;\r\n" +
                    "        --evberel-secondary-50: #a7a79d;\r\n" +
                    "        --evberel-secondary-20: #F7F7E7;\r\n" +
                    "        --evberel-font-family: 'Bitter';\r\n" +
                    "        --evberel-label1-mod: lowercase;\r\n" +
                    "        --evberel-label1-ls: unset;\r\n" +
                    "        --evberel-label1-weight: 700;\r\n" +
                    "        --evberel-button-padding-y: 8px;\r\n" +
                    "        --evberel-button-padding-x: 18px;\r\n" +
                    "        --evberel-border-radius: 6px;\r\n" +
                    "        --evberel-subheading2-weight: 700;\r\n" +
                    "    }\r\n" +
                    "</style>");
                break;
        }
    }

    /// <summary>
    /// One line per Typography value, in enum order, each labelled with its CSS name; other names
    /// for the same value are not repeated. A new enum member appears here with no change to this
    /// method.
    /// </summary>
    private void RenderTypography(RenderTreeBuilder builder)
    {
        foreach (var typography in Enum.GetValues<Typography>().Distinct())
        {
            OpenDiv(builder, 0);
            AddText(builder, 3, typography.ToCssString(), typography);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Two Navigation examples: a plain one with an empty NavigationContent, and a Fixed one placed
    /// in the storybook-navigation div together with a sample image. Each RenderFragment lambda has
    /// its own builder and numbers its frames from 0.
    /// </summary>
    private void RenderNavigation(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");

        builder.OpenComponent<Navigation>(3);
        builder.AddAttribute(4, "LogoContent", (RenderFragment)(logo => logo.AddMarkupContent(0, LogoMarkup)));
        builder.AddAttribute(5, "NavigationContent", (RenderFragment)(navigation => { }));
        builder.AddAttribute(6, "MenuContent", (RenderFragment)(menu =>
            AddMenuItems(menu, 0, "Products", "Seasonal Passes", "Mountain Biking", "Summer Events", "Contact Us", "FAQs")));
        builder.AddAttribute(7, "MenuBottomContent", (RenderFragment)(bottom =>
        {
            bottom.OpenComponent<Text>(0);
            bottom.AddAttribute(1, "Typography", Typography.Subheading2);
            // A nested fragment: the person icon is drawn inside the Text content, before the
            // sign-in label.
            bottom.AddAttribute(2, "ChildContent", (RenderFragment)(text =>
            {
                AddIcon(text, 0, PersonIconMarkup);
                text.AddContent(2, " Sign In / Sign Up ");
            }));
            bottom.CloseComponent();
        }));
        builder.CloseComponent();

        OpenDiv(builder, 8, "storybook-navigation");
        builder.OpenComponent<Navigation>(11);
        // Fixed is set only on this second bar. The image added after it at 17 sits inside the
        // same wrapper div.
        builder.AddAttribute(12, "Fixed", true);
        builder.AddAttribute(13, "LogoContent", (RenderFragment)(logo => logo.AddMarkupContent(0, LogoMarkup)));
        builder.AddAttribute(14, "NavigationContent", (RenderFragment)(navigation =>
            AddButton(navigation, 0, "Subscription", size: ButtonSize.Small, href: "#")));
        builder.AddAttribute(15, "MenuContent", (RenderFragment)(menu =>
        {
            // The image comes first at 0, so AddMenuItems starts at 1 and its entries use 1 to 4.
            menu.AddMarkupContent(0, "<img class=\"storybook-navigation__menu-image\" src=\"./_content/Evberel.ChannelPortal.Components.Client/samples/menu-sample.jpg\" b-9k5zyv35q1>");
            AddMenuItems(menu, 1, "Products", "Blends", "Single Origin", "Espresso Machines", "Contact Us", "FAQs");
        }));
        builder.AddAttribute(16, "MenuBottomContent", (RenderFragment)(bottom =>
        {
            AddText(bottom, 0, "Sign In / Sign Up", Typography.Subheading2);
            // AddText took 0 to 3, so the button starts at 4.
            AddButton(bottom, 4, "My Subscription", href: "#");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(17, "<img class=\"storybook-navigation__image\" src=\"./_content/Evberel.ChannelPortal.Components.Client/samples/navigation-sample.jpg\" b-9k5zyv35q1>");
        builder.CloseElement();

        // Closes the outer flex div opened at 0; the CloseElement before it closed the
        // storybook-navigation wrapper.
        builder.CloseElement();
    }

    /// <summary>
    /// The top row is enabled and the second row holds the same three buttons disabled. AddButton
    /// reserves six numbers, hence 3, 9, 15. The first button passes no Variant, so no Variant
    /// attribute is set on it.
    /// </summary>
    private void RenderButtons(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-wrap");
        AddButton(builder, 3, "Shop Now");
        AddButton(builder, 9, "Copy to All", Variant.Secondary);
        AddButton(builder, 15, "Cancel", Variant.Tertiary);
        builder.CloseElement();

        OpenDiv(builder, 21, "flex-w-gap flex-wrap");
        // OpenDiv at 21 takes 21 to 23, so the first button starts at 24.
        AddButton(builder, 24, "Shop Now", disabled: true);
        AddButton(builder, 30, "Copy to All", Variant.Secondary, disabled: true);
        AddButton(builder, 36, "Cancel", Variant.Tertiary, disabled: true);
        builder.CloseElement();
    }

    /// <summary>
    /// The same three buttons as RenderButtons at ButtonSize.Small, an enabled row and then a
    /// disabled row, inside an outer column div.
    /// </summary>
    private void RenderSmallButtons(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d flex-wrap");

        OpenDiv(builder, 3, "flex-w-gap");
        AddButton(builder, 6, "Edit", size: ButtonSize.Small);
        AddButton(builder, 12, "Copy", Variant.Secondary, ButtonSize.Small);
        AddButton(builder, 18, "Cancel", Variant.Tertiary, ButtonSize.Small);
        builder.CloseElement();

        OpenDiv(builder, 24, "flex-w-gap");
        AddButton(builder, 27, "Edit", size: ButtonSize.Small, disabled: true);
        // Positional arguments here: Variant, then Size, then true for disabled.
        AddButton(builder, 33, "Copy", Variant.Secondary, ButtonSize.Small, true);
        AddButton(builder, 39, "Cancel", Variant.Tertiary, ButtonSize.Small, true);
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// EditForm's ChildContent is a RenderFragment&lt;EditContext&gt;. The context is not used,
    /// because each checkbox binds straight to _checkboxExample.
    /// </summary>
    private void RenderCheckboxes(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<EditForm>(3);
        builder.AddAttribute(4, "Model", _checkboxExample);
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            // Each AddCheckbox uses eight numbers from its start (component, two flags, four
            // binding attributes, label), so the calls step by 10. The lambda is passed as an
            // expression that names the property for the edit context, and the value and setter
            // are passed too, so a click writes back to the model.
            AddCheckbox(form, 1, () => _checkboxExample.Selected1, _checkboxExample.Selected1, value => _checkboxExample.Selected1 = value);
            AddCheckbox(form, 11, () => _checkboxExample.Selected2, _checkboxExample.Selected2, value => _checkboxExample.Selected2 = value, "Text label");
            AddCheckbox(form, 21, () => _checkboxExample.Selected3, _checkboxExample.Selected3, value => _checkboxExample.Selected3 = value);
            AddCheckbox(form, 31, () => _checkboxExample.Selected4, _checkboxExample.Selected4, value => _checkboxExample.Selected4 = value, "Text label");
            // Checkboxes five and six start as false and true with Indeterminate set, so
            // Indeterminate is shown with both starting values.
            AddCheckbox(form, 41, () => _checkboxExample.Selected5, _checkboxExample.Selected5, value => _checkboxExample.Selected5 = value, "Indeterminate Checkbox", indeterminate: true);
            AddCheckbox(form, 51, () => _checkboxExample.Selected6, _checkboxExample.Selected6, value => _checkboxExample.Selected6 = value, "Indeterminate Checkbox", indeterminate: true);
            // Seven and eight are disabled and bind public fields rather than properties, starting
            // as null and false.
            AddCheckbox(form, 61, () => _checkboxExample.Selected7, _checkboxExample.Selected7, value => _checkboxExample.Selected7 = value, disabled: true);
            AddCheckbox(form, 71, () => _checkboxExample.Selected8, _checkboxExample.Selected8, value => _checkboxExample.Selected8 = value, "Text label", disabled: true);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Eight combinations of label, checked and disabled, each AddSelectable taking five numbers.
    /// Nothing is bound, so clicks change no field of this page.
    /// </summary>
    private void RenderToggles(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddSelectable<Toggle>(builder, 3);
        AddSelectable<Toggle>(builder, 8, "Text label");
        AddSelectable<Toggle>(builder, 13, isChecked: true);
        AddSelectable<Toggle>(builder, 18, "Text label", isChecked: true);
        AddSelectable<Toggle>(builder, 23, disabled: true);
        AddSelectable<Toggle>(builder, 28, "Text label", disabled: true);
        AddSelectable<Toggle>(builder, 33, isChecked: true, disabled: true);
        AddSelectable<Toggle>(builder, 38, "Text label", isChecked: true, disabled: true);
        builder.CloseElement();
    }

    /// <summary>
    /// The same eight combinations as the toggles, followed by a group of four radios that share
    /// one name; the first is checked and the last disabled.
    /// </summary>
    private void RenderRadios(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddSelectable<Radio>(builder, 3);
        AddSelectable<Radio>(builder, 8, "Text label");
        AddSelectable<Radio>(builder, 13, isChecked: true);
        AddSelectable<Radio>(builder, 18, "Text label", isChecked: true);
        AddSelectable<Radio>(builder, 23, disabled: true);
        AddSelectable<Radio>(builder, 28, "Text label", disabled: true);
        AddSelectable<Radio>(builder, 33, isChecked: true, disabled: true);
        AddSelectable<Radio>(builder, 38, "Text label", isChecked: true, disabled: true);

        // Starts at 45, after the last single radio used 38 to 42.
        OpenDiv(builder, 45);
        AddText(builder, 48, "Example:");
        OpenDiv(builder, 52, "flex-w-gap flex-wrap");
        // All four pass Name example, which AddSelectable sets as the Name parameter. None of them
        // is bound to a field.
        AddSelectable<Radio>(builder, 55, "Example One", isChecked: true, name: "example");
        AddSelectable<Radio>(builder, 60, "Example Two", name: "example");
        AddSelectable<Radio>(builder, 65, "Example Three", name: "example");
        AddSelectable<Radio>(builder, 70, "Example Four", disabled: true, name: "example");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Two Tabs examples: four panels in the default layout, then three with Even set. AddTabsPanel
    /// takes three numbers, hence 0, 3, 6, 9.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");

        OpenDiv(builder, 3, "panel-example");
        builder.OpenComponent<Tabs>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
        {
            // AddPanelBody with a null heading writes only the two paragraphs.
            AddTabsPanel(tabs, 0, "MTB", panel => AddPanelBody(panel, null, ShuttleNewsText, FreeShuttleText));
            AddTabsPanel(tabs, 3, "GONDOLA", panel => panel.AddMarkupContent(0, "<p b-9k5zyv35q1>Content for my GONDOLA</p>"));
            AddTabsPanel(tabs, 6, "SHUTTLE", panel => panel.AddMarkupContent(0, "<p b-9k5zyv35q1>Content for my SHUTTLE</p>"));
            AddTabsPanel(tabs, 9, "EVENTS", panel => panel.AddMarkupContent(0, "<p b-9k5zyv35q1>Content for my EVENTS</p>"));
        }));
        builder.CloseComponent();
        builder.CloseElement();

        OpenDiv(builder, 10, "panel-example");
        builder.OpenComponent<Tabs>(13);
        builder.AddAttribute(14, "Even", true);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(tabs =>
        {
            AddTabsPanel(tabs, 0, "OVERVIEW", panel => AddPanelBody(panel, null, ShuttleNewsText, FreeShuttleText));
            AddTabsPanel(tabs, 3, "INFO", panel => AddPanelBody(panel, "Time for Dirt",
                "We're back and bringing you some extra vertical with the addition of Upper Rude Rock. You can’t say you’ve done it unless you’ve started from the top! The Coronet Downhill and Coronet Cross Country tracks will be shaped up and manicured for your riding thrills starting from December 11th. A range of passes are available with a day, sunset or season pass on offer."));
            // A heading plus two short paragraphs, each written as body Text.
            AddTabsPanel(tabs, 6, "FAQs", panel => AddPanelBody(panel, "Questions and Answers", "Can I Ski?", "Yes!"));
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Text-field form bound to _example, laid out as container, row and column divs. Every OpenDiv
    /// needs its own CloseElement, so each row ends by closing its last column and then itself, and
    /// the container closes at the end of the fragment.
    /// </summary>
    private void RenderTextFields(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<EditForm>(3);
        builder.AddAttribute(4, "Model", _example);
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            OpenDiv(form, 1, "container");

            OpenDiv(form, 4, "row");
            OpenDiv(form, 7, "col-12 col-md-6");
            // AddTextInput uses eleven numbers from its start: seven for the component and its
            // optional parameters and four for the binding. So 10 runs to 20, and the next column
            // opens at 21.
            AddTextInput(form, 10, "First Name", () => _example.FirstName, _example.FirstName, value => _example.FirstName = value, required: true);
            form.CloseElement();
            OpenDiv(form, 21, "col-12 col-md-6");
            AddTextInput(form, 24, "Last Name", () => _example.LastName, _example.LastName, value => _example.LastName = value);
            form.CloseElement();
            form.CloseElement();

            OpenDiv(form, 35, "row");
            OpenDiv(form, 38, "col-12 col-md-6");
            // Nickname is a non-nullable string, hence the null-forgiving operator on the incoming
            // string?.
            AddTextInput(form, 41, "Nickname", () => _example.Nickname, _example.Nickname, value => _example.Nickname = value!, disabled: true);
            form.CloseElement();
            OpenDiv(form, 52, "col-12 col-md-6");
            // Passed as read-only, like the Readonly attribute on FavouriteColour, which starts as
            // Blue.
            AddTextInput(form, 55, "Favourite Colour", () => _example.FavouriteColour, _example.FavouriteColour, value => _example.FavouriteColour = value, readOnly: true);
            form.CloseElement();
            form.CloseElement();

            OpenDiv(form, 66, "row");
            OpenDiv(form, 69, "col-12 col-md-6");
            // Date of birth picker. Max and Min are computed again from the clock on every render.
            form.OpenComponent<DateInput<DateTime?>>(72);
            form.AddAttribute(73, "DisplayName", "Date Of Birth");
            form.AddAttribute(74, "Required", true);
            // Max is 18 years ago and Min 100 years ago, counted in years as the validators count
            // them. Each is formatted yyyy-MM-dd to match a date input.
            form.AddAttribute(75, "Max", DateTime.Now.AddYears(-18).ToString("yyyy-MM-dd"));
            // On 29 February, AddYears gives 28 February when the target year is not a leap year.
            form.AddAttribute(76, "Min", DateTime.Now.AddYears(-100).ToString("yyyy-MM-dd"));
            // AddBinding only adds attributes, so it has to run before CloseComponent; it uses 77
            // to 80.
            AddBinding(form, 77, () => _example.DateOfBirth, _example.DateOfBirth, value => _example.DateOfBirth = value);
            form.CloseComponent();
            form.CloseElement();
            OpenDiv(form, 85, "col-12 col-md-6");
            // A single choice over the three gender values; Gender starts at None.
            form.OpenComponent<SelectInput<StoryBookClassExample.StoryBookGender>>(88);
            form.AddAttribute(89, "DisplayName", "Gender");
            AddBinding(form, 90, () => _example.Gender, _example.Gender, value => _example.Gender = value);
            // The generic helper is converted to a RenderFragment for the given option component
            // type, so one loop produces both the SelectInputOption and the
            // MultiSelectDropdownOption entries.
            form.AddAttribute(94, "ChildContent", (RenderFragment)AddGenderOptions<SelectInputOption<StoryBookClassExample.StoryBookGender>>);
            form.CloseComponent();
            form.CloseElement();
            OpenDiv(form, 100, "col-12 col-md-6");
            form.OpenComponent<MultiSelectDropdown<StoryBookClassExample.StoryBookGender>>(103);
            form.AddAttribute(104, "DisplayName", "Gender");
            // A list-valued binding; RequiredList on PreferredGenders fails while the list is
            // empty, which is its starting state.
            AddBinding(form, 105, () => _example.PreferredGenders, _example.PreferredGenders, value => _example.PreferredGenders = value);
            form.AddAttribute(109, "ChildContent", (RenderFragment)AddGenderOptions<MultiSelectDropdownOption<StoryBookClassExample.StoryBookGender>>);
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            OpenDiv(form, 115, "row");
            OpenDiv(form, 118, "col-12 col-md-6");
            // AmountOfPeople starts at 1, and its Range rule accepts 1 to 25, so 0 or 26 fail
            // validation with the range message.
            form.OpenComponent<QuantityInput<int>>(121);
            form.AddAttribute(122, "DisplayName", "Amount of People");
            form.AddAttribute(123, "Required", true);
            AddBinding(form, 124, () => _example.AmountOfPeople, _example.AmountOfPeople, value => _example.AmountOfPeople = value);
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            OpenDiv(form, 135, "row");
            OpenDiv(form, 138, "col-12");
            // A submit button inside the EditForm. With no submit handlers given, submitting runs
            // the edit context's validation against the model's rules.
            form.OpenComponent<Button>(141);
            form.AddAttribute(142, "Type", ButtonType.Submit);
            form.AddAttribute(143, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Submit")));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Both text fields bind to the same SearchTerm, so text typed into one appears in the other
    /// after the re-render, and the Required rule on SearchTerm covers both. Only the first passes
    /// required: true to the input.
    /// </summary>
    private void RenderIconTextFields(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<EditForm>(3);
        builder.AddAttribute(4, "Model", _searchExample);
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            OpenDiv(form, 1, "container");
            OpenDiv(form, 4, "row");
            OpenDiv(form, 7, "col-12 col-md-6");
            AddTextInput(form, 10, "Start Position", () => _searchExample.SearchTerm, _searchExample.SearchTerm, value => _searchExample.SearchTerm = value,
                required: true, icon: SearchIconMarkup, iconPosition: IconPosition.Start);
            form.CloseElement();
            OpenDiv(form, 21, "col-12 col-md-6");
            AddTextInput(form, 24, "End Position", () => _searchExample.SearchTerm, _searchExample.SearchTerm, value => _searchExample.SearchTerm = value,
                icon: SearchIconMarkup, iconPosition: IconPosition.End);
            form.CloseElement();
            form.CloseElement();
            form.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Each Stepper gets the keys 1 to n in label order, and the ActiveKey string names one of
    /// them. For example, key 3 with four labels is Step Three. The last three repeat the first
    /// three with Compact set, and AddStepper takes four numbers, hence steps of 4.
    /// </summary>
    private void RenderSteppers(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddStepper(builder, 3, "1", false, "Select Product", "Guest Details", "Review & Pay");
        AddStepper(builder, 7, "2", false, "Select Product", "Guest Details", "Review & Pay");
        AddStepper(builder, 11, "3", false, "Select Product", "Guest Details", "Review & Pay");
        AddStepper(builder, 15, "3", false, "Step One", "Step Two", "Step Three", "Step Four");
        AddStepper(builder, 19, "1", false, "Step One", "Step Two");
        AddStepper(builder, 23, "1", true, "Select Product", "Guest Details", "Review & Pay");
        AddStepper(builder, 27, "2", true, "Select Product", "Guest Details", "Review & Pay");
        AddStepper(builder, 31, "3", true, "Select Product", "Guest Details", "Review & Pay");
        builder.CloseElement();
    }

    private void RenderProductCardTag(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddText(builder, 3, "TODO: Checkout");
        builder.CloseElement();
    }

    /// <summary>
    /// Each button calls one of the banner methods above through an EventCallback; AddActionButton
    /// takes three numbers.
    /// </summary>
    private void RenderBanners(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap");
        AddActionButton(builder, 3, "Open Success Banner", OpenSuccessBanner);
        AddActionButton(builder, 6, "Open Error Banner", OpenErrorBanner);
        builder.CloseElement();
    }

    private void RenderModals(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-wrap");
        AddActionButton(builder, 3, "Open Info Modal", OpenInfoModal);
        AddActionButton(builder, 6, "Open Action Modal", OpenActionModal);
        AddActionButton(builder, 9, "Open Required Modal", OpenRequiredModal);
        builder.CloseElement();
    }

    /// <summary>
    /// Two person icon buttons; only the second has an Href, set to #.
    /// </summary>
    private void RenderIconButtons(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<IconButton>(3);
        builder.AddAttribute(4, "Markup", PersonIconMarkup);
        builder.CloseComponent();
        builder.OpenComponent<IconButton>(5);
        builder.AddAttribute(6, "Markup", PersonIconMarkup);
        builder.AddAttribute(7, "Href", "#");
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderTextButton(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddText(builder, 3, "A simple button with an OnClick event that shows nice text!");
        builder.OpenComponent<TextButton>(7);
        builder.AddAttribute(8, "Text", "Fire action");
        // The callback only writes to the console. It is created with this as receiver, so the
        // page also re-renders after the click.
        builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create(this, () => Console.WriteLine("Wire me up!")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// AddLabelled puts a label above each InfoButton. The second one adds ButtonText to the same
    /// title and content.
    /// </summary>
    private void RenderInfoButtons(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddLabelled(builder, 3, "Normal", info =>
        {
            info.OpenComponent<InfoButton>(0);
            info.AddAttribute(1, "Title", "More Info");
            info.AddAttribute(2, "Content", "More infomation here");
            info.CloseComponent();
        });
        AddLabelled(builder, 11, "With Text", info =>
        {
            info.OpenComponent<InfoButton>(0);
            info.AddAttribute(1, "Title", "More Info");
            info.AddAttribute(2, "Content", "More infomation here");
            info.AddAttribute(3, "ButtonText", "More info");
            info.CloseComponent();
        });
        builder.CloseElement();
    }

    /// <summary>
    /// Each entry is a raw element fragment from QuantityEditorElement, with every attribute value
    /// passed as a string. AddLabelled takes eight numbers, hence 3, 11, 19 and so on.
    /// </summary>
    private void RenderQuantityEditors(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddLabelled(builder, 3, "Normal", QuantityEditorElement());
        AddLabelled(builder, 11, "Min & Max", QuantityEditorElement(("Min", "0"), ("Max", "5")));
        AddLabelled(builder, 19, "Step Amount", QuantityEditorElement(("StepAmount", "5")));
        AddLabelled(builder, 27, "Step Amount, Decimal", QuantityEditorElement(("StepAmount", "1.75m")));
        AddLabelled(builder, 35, "Unit", QuantityEditorElement(("Unit", "Kg")));
        AddLabelled(builder, 43, "All", QuantityEditorElement(("Min", "0"), ("Max", "2"), ("StepAmount", ".25m"), ("Unit", "Kg")));
        builder.CloseElement();
    }

    /// <summary>
    /// A plain divider, then one with the centre text OR.
    /// </summary>
    private void RenderDividers(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddLabelled(builder, 3, "Normal", divider =>
        {
            divider.OpenComponent<Divider>(0);
            divider.CloseComponent();
        });
        AddLabelled(builder, 11, "With Text ", divider =>
        {
            divider.OpenComponent<Divider>(0);
            divider.AddAttribute(1, "CenterText", "OR");
            divider.CloseComponent();
        });
        builder.CloseElement();
    }

    /// <summary>
    /// Value and ValueChanged together give two-way binding: the control reports the new code, the
    /// callback stores it in _promoCode, and the next render passes it back.
    /// </summary>
    private void RenderPromoCode(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<PromoCode>(3);
        builder.AddAttribute(4, "PlaceHolder", "Promo code");
        builder.AddAttribute(5, "ButtonText", "APPLY");
        builder.AddAttribute(6, "Value", _promoCode);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string?>(this, value => _promoCode = value));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The values are passed as decimal literals. The first stepper sets Min, StepAmount and Max;
    /// the second sets only StepAmount 10.
    /// </summary>
    private void RenderQuantitySteppers(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        AddLabelled(builder, 3, "Stepper with A max and min value set.", stepper =>
        {
            stepper.OpenComponent<QuantityStepper>(0);
            stepper.AddAttribute(1, "Min", 0m);
            stepper.AddAttribute(2, "StepAmount", 1m);
            stepper.AddAttribute(3, "Max", 10m);
            stepper.CloseComponent();
        });
        AddLabelled(builder, 11, "Stepper with increment and decrement set to 10.", stepper =>
        {
            stepper.OpenComponent<QuantityStepper>(0);
            stepper.AddAttribute(1, "StepAmount", 10m);
            stepper.CloseComponent();
        });
        builder.CloseElement();
    }

    /// <summary>
    /// Intro text, then three labelled cards: one with default padding, one with padding disabled,
    /// and one whose title has an image and a close button. AddCard is called at 0 inside each
    /// AddLabelled fragment.
    /// </summary>
    private void RenderCards(RenderTreeBuilder builder)
    {
        AddText(builder, 0, "The card provides a title and card content to allow the developer to flexibly provide their own components they wish to render in the card.", cssClass: "p-0");
        OpenDiv(builder, 4, "flex-w-gap flex-column flex-lg-row");
        AddLabelled(builder, 7, "Basic Card Example", card => AddCard(card, 0, RenderMochaTitle, RenderMochaContent));
        AddLabelled(builder, 15, "Disable Default Padding", card => AddCard(card, 0, RenderLatteTitle, RenderLatteContent, true));
        AddLabelled(builder, 23, "A More Involved Title Render Fragment Example", card => AddCard(card, 0, RenderCoffeeTitle, RenderCoffeeContent, true));
        builder.CloseElement();
    }

    /// <summary>
    /// The bar is rendered with no parameters, directly in the section.
    /// </summary>
    private void RenderLoadingBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LoadingBar>(0);
        builder.CloseComponent();
    }

    /// <summary>
    /// Items are matched by Id: ItemSelected stores the chosen item's Id, and IsSelected compares
    /// each item with it. Since every item has its own Guid, at most one item is reported as
    /// selected.
    /// </summary>
    private void RenderAdvancedDropdown(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<AdvancedDropdown<DropdownItemExample>>(3);
        builder.AddAttribute(4, "Items", _dropdownItems);
        builder.AddAttribute(5, "ItemSelected", EventCallback.Factory.Create<DropdownItemExample>(this, item => _selectedId = item.Id));
        builder.AddAttribute(6, "IsSelected", new Func<DropdownItemExample, bool>(item => item.Id == _selectedId));
        builder.AddAttribute(7, "PlaceholderText", "Your saved guests");
        // Shows the chosen item's name in the closed dropdown.
        builder.AddAttribute(8, "SelectedTemplate", (RenderFragment<DropdownItemExample>)(context => selected => selected.AddContent(0, context.Name)));
        builder.AddAttribute(9, "ItemTemplate", (RenderFragment<DropdownItemExample>)(context => item =>
        {
            // Each item shows a small round image fetched from an outside image service, followed
            // by its name in a paragraph.
            item.AddMarkupContent(0, "<img src=\"https://picsum.photos/20\" style=\"width:20px;height:20px;object-fit:cover;border-radius:50%;\" b-9k5zyv35q1>");
            item.OpenElement(1, "p");
            item.AddAttribute(2, "class", "m-0 ps-1");
            // This element is built with OpenElement rather than OpenDiv, so the scope attribute
            // is added here by hand.
            item.AddAttribute(3, CssScope);
            item.AddContent(4, context.Name);
            item.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The selection is kept in _selectedRadioItem: OptionSelected stores the option's string
    /// value, and IsSelected compares against it. Both options start unselected while the field is
    /// null.
    /// </summary>
    private void RenderRadioCards(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<RadioCard<string>>(3);
        builder.AddAttribute(4, "Title", "Select Payment Type");
        builder.AddAttribute(5, "IsSelected", new Func<string, bool>(option => option == _selectedRadioItem));
        builder.AddAttribute(6, "OptionSelected", EventCallback.Factory.Create<string>(this, option => _selectedRadioItem = option));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(options =>
        {
            AddRadioCardOption(options, 0, "credit", option =>
            {
                AddIcon(option, 0, CreditCardIconMarkup);
                AddText(option, 2, "Credit Card", Typography.Body, "m-0 ms-4");
            });
            // The second option wraps its two lines in a div that uses 2 to 4, so the texts start
            // at 5 and 9.
            AddRadioCardOption(options, 3, "value", option =>
            {
                AddIcon(option, 0, MoneyIconMarkup);
                OpenDiv(option, 2, "ms-4");
                AddText(option, 5, "MyPass Money", Typography.Body, "m-0");
                AddText(option, 9, "Balance $50", Typography.Body, "m-0 text-grey");
                option.CloseElement();
            });
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// An accordion that starts open; its body holds two items, each wrapping a card with default
    /// padding.
    /// </summary>
    private void RenderAccordion(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "flex-w-gap flex-d");
        builder.OpenComponent<Accordion>(3);
        builder.AddAttribute(4, "InitiallyExpanded", true);
        builder.AddAttribute(5, "Header", (RenderFragment)(header =>
        {
            OpenDiv(header, 0, "d-flex");
            AddText(header, 3, "Coffees", cssClass: "m-0");
            header.CloseElement();
        }));
        builder.AddAttribute(6, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<AccordionItem>(0);
            body.AddAttribute(1, "ChildContent", (RenderFragment)(item => AddCard(item, 0, RenderMochaTitle, RenderMochaContent)));
            body.CloseComponent();
            body.OpenComponent<AccordionItem>(2);
            body.AddAttribute(3, "ChildContent", (RenderFragment)(item => AddCard(item, 0, RenderCoffeeTitle, RenderCoffeeContent)));
            body.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Title and content fragments for the mocha, latte and coffee cards. Each one is a whole
    /// fragment, so its numbers start at 0.
    /// </summary>
    private static void RenderMochaTitle(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<b b-9k5zyv35q1>Mocha</b> ");
        builder.AddMarkupContent(1, "<span b-9k5zyv35q1>(Medium) (Soy)</span>");
    }

    private static void RenderMochaContent(RenderTreeBuilder builder)
    {
        AddText(builder, 0, MochaText);
    }

    private static void RenderLatteTitle(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<b b-9k5zyv35q1>Latte</b> ");
        builder.AddMarkupContent(1, "<span b-9k5zyv35q1>(Small) (Skim Milk)</span>");
    }

    private static void RenderLatteContent(RenderTreeBuilder builder)
    {
        AddShadedParagraphs(builder,
            "What exactly is in a latte? Image result for Latte What Is In a Latte? A latte begins with the same base — a single or double shot of espresso.",
            "This espresso is then combined with several ounces of steamed milk to create a rich, creamy beverage that has a more subtle espresso taste. The typical ratio for espresso to steamed milk is about 1-to-2.");
    }

    /// <summary>
    /// Title row with the image and name on the left and the close icon button on the right, set by
    /// the flex classes. The markup string sits at 3 because OpenDiv took 0 to 2.
    /// </summary>
    private static void RenderCoffeeTitle(RenderTreeBuilder builder)
    {
        OpenDiv(builder, 0, "d-flex justify-content-between align-items-center");
        builder.AddMarkupContent(3, "<div class=\"d-flex align-items-center\" b-9k5zyv35q1><img class=\"card-example__title-image\" src=\"https://picsum.photos/200\" b-9k5zyv35q1>\r\n" +
            "    <span b-9k5zyv35q1><b b-9k5zyv35q1>Starbucks</b> <span b-9k5zyv35q1>(Venti) (Artisanal Milk)</span></span></div>");
        builder.OpenComponent<IconButton>(4);
        builder.AddAttribute(5, "Size", 20);
        builder.AddAttribute(6, "Markup", CloseIconMarkup);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private static void RenderCoffeeContent(RenderTreeBuilder builder)
    {
        AddShadedParagraphs(builder,
            "Some people use the term “gourmet” to refer to any coffee which is made from 100% Arabica beans, instead of the less popular Robusta beans.",
            "In general, any gourmet, Third Wave coffee, or specialty coffee is made from Arabica coffee beans.");
    }

    /// <summary>
    /// Opens a div and leaves it open, so each call needs a matching CloseElement. It reserves the
    /// sequence and the next two numbers, with the class at +1 even when it is omitted, so the
    /// scope attribute stays at +2 on every render.
    /// </summary>
    private static void OpenDiv(RenderTreeBuilder builder, int sequence, string? cssClass = null)
    {
        builder.OpenElement(sequence, "div");
        if (cssClass != null)
            builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    /// <summary>
    /// Adds a Text component holding a plain string, reserving four numbers. Typography and Class
    /// use their slots only when given, so a caller turning them on or off keeps the same numbers
    /// for everything else. The string is captured by the child fragment.
    /// </summary>
    private static void AddText(RenderTreeBuilder builder, int sequence, string text, Typography? typography = null, string? cssClass = null)
    {
        builder.OpenComponent<Text>(sequence);
        if (typography.HasValue)
            builder.AddAttribute(sequence + 1, "Typography", typography.Value);
        if (cssClass != null)
            builder.AddAttribute(sequence + 2, "Class", cssClass);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Puts one section in a region, so the section's numbers restart at 0 and never clash with
    /// those of other sections. The title is Display2 Text, with titleClass as its Class when
    /// given. The content fragment is added at 10, after the title div and inside the sb-card div.
    /// </summary>
    private static void AddSection(RenderTreeBuilder builder, int sequence, string title, RenderFragment content, string? titleClass = null)
    {
        builder.OpenRegion(sequence);
        OpenDiv(builder, 0, "sb-card");
        OpenDiv(builder, 3, "sb-card__title");
        AddText(builder, 6, title, Typography.Display2, titleClass);
        builder.CloseElement();
        builder.AddContent(10, content);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// A div holding a label Text above the content. It uses the eight numbers from sequence to
    /// sequence + 7, so callers step by 8, for example 3, 11, 19.
    /// </summary>
    private static void AddLabelled(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
    {
        OpenDiv(builder, sequence);
        AddText(builder, sequence + 3, label);
        builder.AddContent(sequence + 7, content);
        builder.CloseElement();
    }

    /// <summary>
    /// A Button with plain text. The numbers sequence to sequence + 5 are reserved, one for each
    /// optional parameter, so callers step by 6, and an option that is not set adds no attribute.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, int sequence, string text, Variant? variant = null, ButtonSize? size = null, bool disabled = false, string? href = null)
    {
        builder.OpenComponent<Button>(sequence);
        if (disabled)
            builder.AddAttribute(sequence + 1, "Disabled", true);
        if (href != null)
            builder.AddAttribute(sequence + 2, "Href", href);
        if (size.HasValue)
            builder.AddAttribute(sequence + 3, "Size", size.Value);
        if (variant.HasValue)
            builder.AddAttribute(sequence + 4, "Variant", variant.Value);
        builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// An instance method, because the EventCallback needs this component as receiver. The Action
    /// takes no MouseEventArgs, and the factory overload adapts it. Uses three numbers.
    /// </summary>
    private void AddActionButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
    {
        builder.OpenComponent<Button>(sequence);
        builder.AddAttribute(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// An Icon component with the given markup; uses two numbers.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string markup)
    {
        builder.OpenComponent<Icon>(sequence);
        builder.AddAttribute(sequence + 1, "Markup", markup);
        builder.CloseComponent();
    }

    /// <summary>
    /// Every item is written at the same sequence number, as frames from one loop are, and each
    /// AddText takes that number and the three after it.
    /// </summary>
    private static void AddMenuItems(RenderTreeBuilder builder, int sequence, params string[] items)
    {
        foreach (var item in items)
            AddText(builder, sequence, item, Typography.Subheading2);
    }

    /// <summary>
    /// Shared by Toggle and Radio, which are both given Checked, Disabled, Name and ChildContent
    /// parameters. Five numbers are reserved; only the options that are set are added, and without
    /// a label there is no ChildContent at all.
    /// </summary>
    private static void AddSelectable<TComponent>(RenderTreeBuilder builder, int sequence, string? label = null, bool isChecked = false, bool disabled = false, string? name = null)
        where TComponent : IComponent
    {
        builder.OpenComponent<TComponent>(sequence);
        if (isChecked)
            builder.AddAttribute(sequence + 1, "Checked", true);
        if (disabled)
            builder.AddAttribute(sequence + 2, "Disabled", true);
        if (name != null)
            builder.AddAttribute(sequence + 3, "Name", name);
        if (label != null)
            builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds only attributes, so it must run while a component is open. ValueExpression lets the
    /// input find its field in the edit context, and the same expression also goes to ValidateFor.
    /// ValueChanged is an EventCallback with this as receiver, so each change re-renders the page
    /// with the new value. Uses four numbers.
    /// </summary>
    private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> valueExpression, TValue value, Action<TValue> valueChanged)
    {
        builder.AddAttribute(sequence, "ValidateFor", valueExpression);
        builder.AddAttribute(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ValueChanged", EventCallback.Factory.Create<TValue>(this, valueChanged));
        builder.AddAttribute(sequence + 3, "ValueExpression", valueExpression);
    }

    /// <summary>
    /// The nullable bool allows a third state, null, besides true and false. Uses sequence to
    /// sequence + 7: flags at +1 and +2, binding at +3 to +6, label at +7. For example, a start of
    /// 11 runs to 18.
    /// </summary>
    private void AddCheckbox(RenderTreeBuilder builder, int sequence, Expression<Func<bool?>> valueExpression, bool? value, Action<bool?> valueChanged,
        string? label = null, bool indeterminate = false, bool disabled = false)
    {
        builder.OpenComponent<Checkbox>(sequence);
        if (indeterminate)
            builder.AddAttribute(sequence + 1, "Indeterminate", true);
        if (disabled)
            builder.AddAttribute(sequence + 2, "Disabled", true);
        AddBinding(builder, sequence + 3, valueExpression, value, valueChanged);
        if (label != null)
            builder.AddAttribute(sequence + 7, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
    }

    /// <summary>
    /// A text input with DisplayName always set and each optional parameter in its own slot. The
    /// binding starts at +7 and ends at +10, so one call spans eleven numbers.
    /// </summary>
    private void AddTextInput(RenderTreeBuilder builder, int sequence, string displayName, Expression<Func<string?>> valueExpression, string? value, Action<string?> valueChanged,
        bool required = false, bool disabled = false, bool readOnly = false, string? icon = null, IconPosition? iconPosition = null)
    {
        builder.OpenComponent<TextInput>(sequence);
        builder.AddAttribute(sequence + 1, "DisplayName", displayName);
        if (required)
            builder.AddAttribute(sequence + 2, "Required", true);
        if (disabled)
            builder.AddAttribute(sequence + 3, "Disabled", true);
        if (readOnly)
            builder.AddAttribute(sequence + 4, "Readonly", true);
        if (icon != null)
            builder.AddAttribute(sequence + 5, "Icon", icon);
        if (iconPosition.HasValue)
            builder.AddAttribute(sequence + 6, "IconPosition", iconPosition.Value);
        AddBinding(builder, sequence + 7, valueExpression, value, valueChanged);
        builder.CloseComponent();
    }

    /// <summary>
    /// One option per StoryBookGender value in enum order, each showing the value's name, so the
    /// three values give None, Male and Female. All options share the numbers 0 to 2, as frames
    /// from one loop.
    /// </summary>
    private static void AddGenderOptions<TOption>(RenderTreeBuilder builder) where TOption : IComponent
    {
        foreach (var gender in Enum.GetValues<StoryBookClassExample.StoryBookGender>())
        {
            builder.OpenComponent<TOption>(0);
            builder.AddAttribute(1, "Value", gender);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, gender.ToString())));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps the content in a TabsPanel whose Labels list holds the one label; uses three numbers.
    /// </summary>
    private static void AddTabsPanel(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
    {
        builder.OpenComponent<TabsPanel>(sequence);
        builder.AddAttribute(sequence + 1, "Labels", new List<string> { label });
        builder.AddAttribute(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Writes a body div starting at 0, so it fills a whole fragment. An optional Subheading1
    /// heading comes first, and each paragraph is written as body Text at 7.
    /// </summary>
    private static void AddPanelBody(RenderTreeBuilder builder, string? heading, params string[] paragraphs)
    {
        OpenDiv(builder, 0, "panel-example__body");
        if (heading != null)
            AddText(builder, 3, heading, Typography.Subheading1);
        foreach (var paragraph in paragraphs)
            AddText(builder, 7, paragraph);
        builder.CloseElement();
    }

    /// <summary>
    /// Builds one StepperStep per label, keyed by its position as a string, starting with 1.
    /// ActiveKey is given as one of these key strings.
    /// </summary>
    private static void AddStepper(RenderTreeBuilder builder, int sequence, string activeKey, bool compact, params string[] labels)
    {
        builder.OpenComponent<Stepper>(sequence);
        builder.AddAttribute(sequence + 1, "ActiveKey", activeKey);
        if (compact)
            builder.AddAttribute(sequence + 2, "Compact", true);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(steps =>
        {
            for (var i = 0; i < labels.Length; i++)
            {
                steps.OpenComponent<StepperStep>(0);
                steps.AddAttribute(1, "Key", (i + 1).ToString());
                steps.AddAttribute(2, "Label", labels[i]);
                steps.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that writes a plain element named QuantityEditor. Each name and value
    /// pair becomes a string attribute at 1, 2 and so on, then the scope attribute goes at 10, so
    /// up to nine pairs fit before it. The params array is captured by the fragment.
    /// </summary>
    private static RenderFragment QuantityEditorElement(params (string Name, string Value)[] attributes) => builder =>
    {
        builder.OpenElement(0, "QuantityEditor");
        for (var i = 0; i < attributes.Length; i++)
            builder.AddAttribute(1 + i, attributes[i].Name, attributes[i].Value);
        builder.AddAttribute(10, CssScope);
        builder.CloseElement();
    };

    /// <summary>
    /// A Card with title and content fragments; PaddingDisabled is added only when true. Uses four
    /// numbers.
    /// </summary>
    private static void AddCard(RenderTreeBuilder builder, int sequence, RenderFragment cardTitle, RenderFragment cardContent, bool paddingDisabled = false)
    {
        builder.OpenComponent<Card>(sequence);
        if (paddingDisabled)
            builder.AddAttribute(sequence + 1, "PaddingDisabled", true);
        builder.AddAttribute(sequence + 2, "CardTitle", cardTitle);
        builder.AddAttribute(sequence + 3, "CardContent", cardContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Two padded blocks starting at 0, the second on a grey background, so the two paragraphs
    /// alternate in shading. It fills a whole fragment.
    /// </summary>
    private static void AddShadedParagraphs(RenderTreeBuilder builder, string first, string second)
    {
        OpenDiv(builder, 0, "p-3");
        AddText(builder, 3, first);
        builder.CloseElement();
        OpenDiv(builder, 7, "p-3 bg-evberel-grey");
        AddText(builder, 10, second);
        builder.CloseElement();
    }

    /// <summary>
    /// One string-valued option of a RadioCard. Its value is what the card's IsSelected function
    /// compares with _selectedRadioItem.
    /// </summary>
    private static void AddRadioCardOption(RenderTreeBuilder builder, int sequence, string value, RenderFragment content)
    {
        builder.OpenComponent<RadioCardOption<string>>(sequence);
        builder.AddAttribute(sequence + 1, "Value", value);
        builder.AddAttribute(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Model of the text-field form; its attributes carry the rules and messages that the form
    /// validates.
    /// </summary>
    public class StoryBookClassExample
    {
        /// <summary>
        /// Values offered by the gender select and multi-select.
        /// </summary>
        public enum StoryBookGender
        {
            None = 0,
            Male = 1,
            Female = 2,
        }

        /// <summary>
        /// The 18-year and 100-year limits are counted in years here, as are the picker limits above.
        /// </summary>
        [MinDate(typeof(DateTime), Operator.MinusYears, 18, "Date must be at least 18 years in the past")]
        [MaxDate(typeof(DateTime), Operator.MinusYears, 100, "Date cannot be more than 100 years in the past")]
        [Required(ErrorMessage = "Date Of Birth is required")]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Starts at None, the first of the three enum values, so None is the bound value before
        /// any choice is made.
        /// </summary>
        public StoryBookGender Gender { get; set; } = StoryBookGender.None;
        /// <summary>
        /// Each model instance gets a new list, which the multi-select's binding replaces through
        /// the setter.
        /// </summary>
        [RequiredList(ErrorMessage = "You must choose at least 1 preferred gender")]
        public List<StoryBookGender> PreferredGenders { get; set; } = new List<StoryBookGender>();

        /// <summary>
        /// Required fails while FirstName is null, empty or whitespace, and it starts as null.
        /// </summary>
        [Required(ErrorMessage = "First Name is required")]
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        /// <summary>
        /// Readonly and Disabled here are attributes on the model; the form inputs are also given
        /// readOnly and disabled directly.
        /// </summary>
        [Readonly]
        public string? FavouriteColour { get; set; } = "Blue";
        [Disabled]
        public string Nickname { get; set; } = "It's A Baz";


        /// <summary>
        /// AmountOfPeople is a non-nullable int, so Required always passes and Range 1 to 25 is the
        /// rule that can fail.
        /// </summary>
        [Required(ErrorMessage = "Amount of people is required")]
        [Range(1, 25, ErrorMessage = "You must choose between 1 and 25 guests")]
        public int AmountOfPeople { get; set; } = 1;

    }

    /// <summary>
    /// Item type of the advanced dropdown: Id tracks the selection, and Name is shown in both
    /// templates.
    /// </summary>
    public class DropdownItemExample
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
    }
}

/// <summary>
/// Model of the checkbox form. The first six are properties and the last two public fields,
/// starting as true, false, null, null, false, true, null and false.
/// </summary>
public class CheckboxExample 
{
    public bool? Selected1 { get; set; } = true;
    public bool? Selected2 { get; set; } = false;
    public bool? Selected3 { get; set; } = null;
    public bool? Selected4 { get; set; }
    public bool? Selected5 { get; set; } = false;
    public bool? Selected6 { get; set; } = true;
    public bool? Selected7 = null;
    public bool? Selected8 = false;
}

/// <summary>
/// Model of the icon text-field form; Required fails while SearchTerm is null, empty or whitespace.
/// </summary>
public class SearchTextInputExample
{
    [Required(ErrorMessage = "Search Term is required")]
    public string? SearchTerm { get; set; }
}

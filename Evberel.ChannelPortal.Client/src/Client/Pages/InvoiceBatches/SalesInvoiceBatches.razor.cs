/*
 * Renders an authorized page that lists invoice batches in a selectable, paged table and lets the
 * user mark selected batches as paid or as waiting payment. The filter state lives in fields: the
 * search text, a status list that starts as Sent, and six nullable date bounds. Search reads the
 * page and sort values from the current URL, sends them with those fields as one request to
 * InvoiceService, stores the result and re-renders. Search runs on init, on each navigation event,
 * on Enter in an input, from the Filter button, after a mark action, and when InvoiceUpdated is
 * raised. The render tree is built by hand, and each helper takes a base sequence number and adds
 * fixed offsets to it.
 */
using System.Linq.Expressions;
using Evberel.ChannelPortal.Client.Services;
using Evberel.ChannelPortal.Client.Shared.ActivityMonitor;
using Evberel.ChannelPortal.Client.Shared.Components.Atoms;
using Evberel.ChannelPortal.Client.Shared.Components.Molecules;
using Evberel.ChannelPortal.Client.Shared.Components.Organisms;
using Evberel.ChannelPortal.Client.Shared.Helpers;
using Evberel.ChannelPortal.Client.Shared.Layouts;
using Evberel.ChannelPortal.Client.Shared.Models;
using Evberel.ChannelPortal.Client.State.Invoice;
using Evberel.ChannelPortal.Client.State.Pattern;
using Evberel.ChannelPortal.Client.State.Product;
using Evberel.ChannelPortal.Components.Client;
using Evberel.ChannelPortal.Components.Shared;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;
using Evberel.ChannelPortal.ViewModel.Shared.Models.Invoice;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using TraderX.Core.Essentials.Shared.Services;
using TraderX.Core.SearchReaderPattern;
using TraderX.Core.Shared.Client.StateManagement;

namespace Evberel.ChannelPortal.Client.Pages.InvoiceBatches
{
    /// <summary>
    /// Search takes the page and sort values from the current URI, so any navigation that changes
    /// the query string on this route re-runs the search through HandleLocationChanged.
    /// </summary>
    [Authorize]
    [Route("/sales/invoicebatches")]
    [Layout(typeof(MainLayout))]
    public class SalesInvoiceBatches : ComponentBase, IDisposable
    {
        /// <summary>
        /// OnInitializedAsync adds this page's breadcrumb once, and each Search updates it with the
        /// current URI, so the crumb keeps the latest query string.
        /// </summary>
        [Inject] private BreadcrumbsHandler _breadcrumbsHandler { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; } = null!;
        [Inject] private GlobalServiceLayer _globalServiceLayer { get; set; } = null!;
        [Inject] private IEvberelBannerService _bannerService { get; set; } = null!;
        [Inject] private InvoiceService _invoiceService { get; set; } = null!;
        [Inject] private ICultureProvider _cultureProvider { get; set; }
        [Inject] private IStringLocalizer<SalesInvoiceBatches> _localizer { get; set; } = null!;

        /// <summary>
        /// These four constants hold SVG path markup that is passed as the Icon Markup. The paid
        /// and unpaid icons go on the mark buttons, the search icon on the text input, and the
        /// filter icon on the Filter button.
        /// </summary>
        private const string PaidIconMarkup = "<path fill=\"currentColor\" d=\"M11.5.571c-2.274 0-4.498.67-6.39 1.926a11.444 11.444 0 0 0-4.235 5.13 11.363 11.363 0 0 0-.654 6.603 11.407 11.407 0 0 0 3.147 5.851 11.523 11.523 0 0 0 5.888 3.128c2.231.44 4.543.215 6.645-.65a11.485 11.485 0 0 0 5.16-4.21 11.379 11.379 0 0 0 1.064-10.723 11.423 11.423 0 0 0-2.493-3.707A11.505 11.505 0 0 0 15.9 1.44 11.562 11.562 0 0 0 11.5.571Zm1.012 18.012V20h-2.013v-1.474a4.652 4.652 0 0 1-2.217-1.204 4.608 4.608 0 0 1-1.255-2.18l1.897-.765c.136.642.48 1.223.977 1.654.498.43 1.124.689 1.783.735 1.070 0 2.277-.549 2.277-1.840 0-1.097-.805-1.669-2.622-2.320-1.265-.446-3.853-1.177-3.853-3.783a3.506 3.506 0 0 1 .888-2.236A3.546 3.546 0 0 1 10.5 5.44V4h2.013v1.417a3.95 3.95 0 0 1 1.878.86c.538.449.946 1.032 1.181 1.689l-1.817.765a2.209 2.209 0 0 0-.835-1.128 2.231 2.231 0 0 0-1.35-.403c-.805 0-2.082.423-2.082 1.589 0 1.085.99 1.497 3.037 2.171 2.76.949 3.461 2.343 3.461 3.943-.023.93-.39 1.82-1.03 2.498-.641.679-1.51 1.1-2.443 1.182Z\"/>";
        private const string UnpaidIconMarkup = "<path fill=\"currentColor\" d=\"M24 12a12 12 0 1 1-24 0 12 12 0 0 1 24 0ZM8.031 6.969a.751.751 0 1 0-1.062 1.062L10.939 12l-3.97 3.969a.75.75 0 1 0 1.062 1.062L12 13.061l3.969 3.97a.752.752 0 0 0 1.062-1.062L13.061 12l3.97-3.969a.753.753 0 0 0-.244-1.225.751.751 0 0 0-.818.163L12 10.939 8.031 6.97Z\"/>";
        private const string SearchIconMarkup = "<path fill=\"currentColor\" d=\"M16.781 15.678h.326l6.397 6.397a1.01 1.01 0 0 1-1.43 1.429l-6.455-6.456-.124-.125-.14.108a9.4 9.4 0 1 1 1.676-1.675l-.25.322ZM9.601 17A7.4 7.4 0 1 0 9.6 2.2a7.4 7.4 0 0 0 0 14.8Z\" />";
        private const string FilterIconMarkup = "<path fill=\"currentColor\" d=\"M6,13H18V11H6M3,6V8H21V6M10,18H14V16H10V18Z\" />";

        /// <summary>
        /// Set by the component reference capture in RenderContent. It stays null until that
        /// fragment has rendered, and ClearTableSelection dereferences it.
        /// </summary>
        private SimpleTable<InvoiceIndex> _table;
        /// <summary>
        /// Passed as Monitor to the status view that renders RenderContent as its Loaded content.
        /// The initial load and each navigation-triggered search run through RunTask.
        /// </summary>
        private ActivityMonitor _activityMonitor = new ActivityMonitor();
        /// <summary>
        /// Starts as an empty result so that rendering before the first search has an object to
        /// read. RenderContent still guards against null.
        /// </summary>
        private SearchResult<InvoiceIndex> _searchResult = new SearchResult<InvoiceIndex>();
        /// <summary>
        /// Holds the ids reported by the table selection. UpdateSelectedBatchIds replaces the whole
        /// list. MarkBatch intersects it with the rows of the current page, so ids missing from the
        /// current page content are not sent.
        /// </summary>
        public List<string> _selectedBatchIds { get; set; } = new List<string>();
        
        /// <summary>
        /// Looked up through the localizer on every access. The same text is the breadcrumb key and
        /// the browser title.
        /// </summary>
        private string _pageTitle => _localizer["Invoice Batches"];
        /// <summary>
        /// A snapshot of the breadcrumb list, taken once during init and passed to Breadcrumbs.
        /// </summary>
        private List<KeyValuePair<string, string>> _items { get; set; }

        /// <summary>
        /// Bound as the EditForm model and to the search TextInput. Text can be null, and Search
        /// sends an empty string in that case.
        /// </summary>
        private SearchInput _searchInput = new SearchInput();
        /// <summary>
        /// Starts empty. OnInitializedAsync adds Sent before the first search, so the page opens
        /// showing only Sent batches. The status dropdown replaces the whole list.
        /// </summary>
        private List<InvoiceStatus> _appliedInvoiceStatusFilters = new List<InvoiceStatus>();
        /// <summary>
        /// A null date bound means no limit on that side. The date inputs only store new values
        /// here, and they reach the server on the next Search.
        /// </summary>
        private DateTime? _appliedInvoiceDateFromFilter = null;
        private DateTime? _appliedInvoiceDateToFilter = null;
        private DateTime? _appliedMarkedAsPaidDateFromFilter = null;
        private DateTime? _appliedMarkedAsPaidDateToFilter = null;
        private DateTime? _appliedPaymentDueDateFromFilter = null;
        private DateTime? _appliedPaymentDueDateToFilter = null;
        /// <summary>
        /// Captured from the NavigationContentSetter. UpdateSelectedBatchIds calls RefreshContent
        /// on it so that the mark buttons rebuild with their new Disabled value.
        /// </summary>
        private NavigationContentSetter _contentSetter;

        /// <summary>
        /// The breadcrumb is added before any Search tries to update it. The Sent default is
        /// applied before the first query. The navigation handler attached here is removed in
        /// Dispose.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _breadcrumbsHandler.Add(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            _items = _breadcrumbsHandler.List();
            _appliedInvoiceStatusFilters.Add(InvoiceStatus.Sent);
            _navigationManager.LocationChanged += HandleLocationChanged;

            // Wrapping InitializePage in RunTask lets the status view track the initial load while
            // it runs.
            await _activityMonitor.RunTask(InitializePage());

            await base.OnInitializedAsync();
        }

        private async Task InitializePage()
        {
            // The same event array is passed to Unsubscribe in Dispose. Any InvoiceUpdated event
            // reloads the table with the current filters.
            _globalServiceLayer.Subscribe(ReloadTable, new Enum[] { InvoiceEvents.InvoiceUpdated });
            await Search();
        }

        /// <summary>
        /// Declared async void to fit the IStore callback that Subscribe takes, so the caller
        /// cannot await the Search inside it.
        /// </summary>
        private async void ReloadTable(IStore store)
        {
            await Search();
        }


        private async Task Search()
        {
            // Stores the current URI under the page title so the breadcrumb points at the query
            // being shown.
            _breadcrumbsHandler.Update(new KeyValuePair<string, string>(_pageTitle, _navigationManager.Uri));
            // The first tuple element is discarded. The search text comes from _searchInput, not
            // from the URL.
            var (_, page, sortField, sortDirection) = _navigationManager.GetSearchParametersFromUrl();

            // The page size is fixed at 10. A sortDirection other than exactly "Asc", including
            // null, maps to Descending, and an empty sortField falls back to Date. A URL with no
            // query values therefore gives page from the URL helper, sorted by Date descending.
            _searchResult = await _invoiceService.SearchInvoiceBatches(new InvoiceBookingSearchRequest
            {
                Page = page,
                PageSize = 10,
                SortDirection = sortDirection == "Asc" ? BookingSearchSortDirection.Ascending : BookingSearchSortDirection.Descending,
                SearchPattern = _searchInput.Text ?? string.Empty,
                SortField = string.IsNullOrEmpty(sortField) ? "Date" : sortField,
                Filters = new InvoiceSearchFilters()
                {
                    Statuses = _appliedInvoiceStatusFilters,
                    InvoiceDateFrom = _appliedInvoiceDateFromFilter,
                    InvoiceDateTo = _appliedInvoiceDateToFilter,
                    MarkedAsPaidDateFrom = _appliedMarkedAsPaidDateFromFilter,
                    MarkedAsPaidDateTo = _appliedMarkedAsPaidDateToFilter,
                    PaymentDueDateFrom = _appliedPaymentDueDateFromFilter,
                    PaymentDueDateTo = _appliedPaymentDueDateToFilter
                }
            });

            // Needed because Search is also reached from the subscription callback and from key
            // handlers, where no render follows on its own.
            StateHasChanged();
        }

        /// <summary>
        /// This is the SelectedIdsChanged callback of the table. RefreshContent must follow the
        /// assignment so the mark buttons read the new list.
        /// </summary>
        private void UpdateSelectedBatchIds(List<string> ids)
        {
            _selectedBatchIds = ids;
            _contentSetter.RefreshContent();
        }

        /// <summary>
        /// Acts only on rows of the current page that are selected and are in the opposite status.
        /// For example, with three rows selected where two are Sent and one is Paid, Mark as Paid
        /// sends the two Sent ids. If the service returns null or an empty list, the selection
        /// stays and no banner opens.
        /// </summary>
        private async void MarkBatch(BookingInvoiceStatus status)
        {
            var records = _searchResult.Content;

            if (records == null)
                return;

            if (!_selectedBatchIds.Any())
                return;

            if (status == BookingInvoiceStatus.Paid)
            {
                // For the Paid action, only Sent rows are eligible. Rows in any other status are
                // dropped before their ids are sent.
                var unpaidRecords = records.Where(x => x.Status == InvoiceStatus.Sent).ToList();

                unpaidRecords = unpaidRecords.Where(x => _selectedBatchIds.Contains(x.Id)).ToList();

                var markedRecords = await _invoiceService.MarkBatchAsPaid(
                    unpaidRecords.Select(b => b.Id).ToList());

                // Returns before the selection is cleared, so a call that marked nothing leaves
                // the table unchanged.
                if (markedRecords == null || !markedRecords.Any())
                    return;

                // Clears the selection and re-runs the search before the banner opens, so the
                // table shows the new statuses.
                await ClearTableSelection();

                // The count comes from the list the service returned, not from the number of ids
                // sent.
                await _bannerService.Open(_localizer["Successfully marked {0} batches as paid", markedRecords.Count].Value, BannerVariant.Success);
            }
            else
            {
                // Any status other than Paid takes this branch, which the buttons send as Unpaid.
                // Rows are picked by comparing their status name with the name of Paid.
                var paidRecords = records.Where(x => x.Status.ToString() == InvoiceStatus.Paid.ToString());
                paidRecords = paidRecords.Where(x => _selectedBatchIds.Contains(x.Id)).ToList();

                var markedRecords = await _invoiceService.MarkBatchAsWaitingPayment(
                   paidRecords.Select(b => b.Id).ToList());

                if (markedRecords == null || !markedRecords.Any())
                    return;

                await ClearTableSelection();

                await _bannerService.Open(_localizer["Successfully marked {0} batches as waiting payment", markedRecords.Count].Value, BannerVariant.Success);
            }
        }

        /// <summary>
        /// Attached to onkeyup of the text input and of every date input. Keys other than the main
        /// and numpad Enter are ignored, and Enter applies all current filter values, not only the
        /// field being typed in.
        /// </summary>
        public async void Enter(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "NumpadEnter")
            {
                await Search();
            }
        }

        /// <summary>
        /// Runs for every LocationChanged event while the page is alive, with the search tracked by
        /// the activity monitor.
        /// </summary>
        private async void HandleLocationChanged(object? sender, LocationChangedEventArgs args)
        {
            await _activityMonitor.RunTask(Search());
            StateHasChanged();
        }

        /// <summary>
        /// The empty list is set first so the buttons disable. The table's own selection is then
        /// cleared, and Search reloads the rows.
        /// </summary>
        private async Task ClearTableSelection()
        {
            UpdateSelectedBatchIds(new List<string>());
            _table.ClearSelection();
            await Search();
        }

        /// <summary>
        /// Detaches both handlers added during init so a disposed page no longer searches on
        /// navigation or invoice events.
        /// </summary>
        public void Dispose()
        {
            _navigationManager.LocationChanged -= HandleLocationChanged;
            _globalServiceLayer.Unsubscribe(ReloadTable, new Enum[] { InvoiceEvents.InvoiceUpdated });
        }

        /// <summary>
        /// The mark buttons stay disabled until at least one row is selected.
        /// </summary>
        private bool DisableMarkButtons()
        {
            return !_selectedBatchIds.Any();
        }

        /// <summary>
        /// Builds three top-level pieces: the page title, the navigation content with the
        /// breadcrumbs and mark buttons, and the activity status view holding the page body.
        /// Sequence numbers are literal values and the helper ranges must not overlap within one
        /// builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, ChannelPortalExtensions.AdjustTitle(_pageTitle));
            }));
            builder.CloseComponent();

            builder.OpenComponent<NavigationContentSetter>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderNavigation);
            // Sequence 36 follows the 6–35 range used by RenderNavigation and its two mark
            // buttons.
            builder.AddComponentReferenceCapture(36, value => _contentSetter = (NavigationContentSetter)value);
            builder.CloseComponent();

            builder.OpenComponent<ChannelPortalActivityStatusView>(38);
            builder.AddAttribute(39, "Monitor", _activityMonitor);
            // RenderContent is only rendered as the Loaded fragment of the status view.
            builder.AddAttribute(40, "Loaded", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderNavigation(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Breadcrumbs>(6);
            builder.AddAttribute(7, "Items", _items);
            builder.CloseComponent();

            builder.OpenComponent<NavigationAction>(9);
            builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
            {
                // AddMarkButton uses offsets from +0 to +11. Base 11 therefore takes 11–22 and
                // base 24 takes 24–35, so any new base needs a gap of at least 12.
                AddMarkButton(actions, 11, BookingInvoiceStatus.Unpaid, UnpaidIconMarkup, _localizer["Mark as Unpaid"]);
                AddMarkButton(actions, 24, BookingInvoiceStatus.Paid, PaidIconMarkup, _localizer["Mark as Paid"]);
            }));
            builder.CloseComponent();
        }

        private void AddMarkButton(RenderTreeBuilder builder, int sequence, BookingInvoiceStatus status, string iconMarkup, string label)
        {
            builder.OpenComponent<Button>(sequence);
            builder.AddAttribute(sequence + 1, "Variant", Variant.Primary);
            // Each button's lambda captures its own status value, so a click calls MarkBatch with
            // Unpaid or Paid.
            builder.AddAttribute(sequence + 2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MarkBatch(status)));
            // Evaluated when the fragment renders, which is why selection changes must trigger
            // RefreshContent.
            builder.AddAttribute(sequence + 3, "Disabled", DisableMarkButtons());
            builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Icon>(sequence + 5);
                content.AddAttribute(sequence + 6, "Markup", iconMarkup);
                content.AddAttribute(sequence + 7, "Size", 16);
                content.CloseComponent();
                content.OpenElement(sequence + 9, "span");
                content.AddAttribute(sequence + 10, "class", "ps-2");
                content.AddContent(sequence + 11, label);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ChannelPortalPageTitle>(41);
            builder.AddAttribute(42, "Title", (string)_localizer["Invoice Batches"]);
            builder.CloseComponent();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "mb-4 p-3 bg-white");
            builder.OpenComponent<EditForm>(46);
            builder.AddAttribute(47, "Model", _searchInput);
            // The EditContext argument is ignored, and the same RenderFilters fragment is returned
            // for every context.
            builder.AddAttribute(48, "ChildContent", (RenderFragment<EditContext>)(context => RenderFilters));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<SimpleTable<InvoiceIndex>>(152);
            // The comma-separated column names list the fields the table shows.
            builder.AddAttribute(153, "Show", "BatchNumber,Agent,Date,Status,NumberOfBookings,MarkedAsPaidDate,PaymentDueDate,Total");
            // A null result becomes an empty list so the table always receives items.
            builder.AddAttribute(154, "Items", _searchResult?.Content ?? new List<InvoiceIndex>());
            builder.AddAttribute(155, "SelectableItems", true);
            builder.AddAttribute(156, "IdFunc", (Func<InvoiceIndex, string>)(i => i.Id));
            // Selection changes flow into UpdateSelectedBatchIds. Each row's selection id is its
            // Id, taken from IdFunc above.
            builder.AddAttribute(157, "SelectedIdsChanged", EventCallback.Factory.Create<List<string>>(this, UpdateSelectedBatchIds));
            builder.AddAttribute(158, "ChildContent", (RenderFragment)RenderColumns);
            builder.AddComponentReferenceCapture(202, value => _table = (SimpleTable<InvoiceIndex>)value);
            builder.CloseComponent();

            // Pagination appears only when there are more results than one page holds. With a page
            // size of 10, a total of 11 shows it and a total of 10 does not.
            if (_searchResult != null && _searchResult.TotalElements > _searchResult.PageSize)
            {
                builder.OpenElement(203, "div");
                builder.AddAttribute(204, "class", "mt-1");
                builder.OpenComponent<Pagination>(205);
                builder.AddAttribute(206, "PageSize", _searchResult.PageSize);
                builder.AddAttribute(207, "TotalElements", _searchResult.TotalElements);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        private void RenderFilters(RenderTreeBuilder builder)
        {
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "d-flex gap-3");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "flex-grow-1 d-flex flex-column gap-1");
            builder.OpenElement(53, "div");
            builder.OpenComponent<TextInput>(54);
            builder.AddAttribute(55, "Icon", SearchIconMarkup);
            builder.AddAttribute(56, "DisplayName", (string)_localizer["Search Invoice Batches"]);
            builder.AddAttribute(57, "Placeholder", (string)_localizer["Search"]);
            // The validation and value expressions both point at _searchInput.Text so the EditForm
            // tracks this field.
            builder.AddAttribute(58, "ValidateFor", (Expression<Func<string>>)(() => _searchInput.Text));
            builder.AddAttribute(59, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, Enter));
            builder.AddAttribute(60, "Value", _searchInput.Text);
            // Typing only stores the text. The query runs on Enter or on the Filter button.
            builder.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchInput.Text = value; }));
            builder.AddAttribute(62, "ValueExpression", (Expression<Func<string>>)(() => _searchInput.Text));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "col-2");
            builder.OpenComponent<MultiSelectDropdown<InvoiceStatus>>(66);
            builder.AddAttribute(67, "Value", _appliedInvoiceStatusFilters);
            // The new list takes effect on the next Search.
            builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<List<InvoiceStatus>>(this, v => { _appliedInvoiceStatusFilters = v; }));
            builder.AddAttribute(69, "ValueExpression", (Expression<Func<List<InvoiceStatus>>>)(() => _appliedInvoiceStatusFilters));
            builder.AddAttribute(70, "ValidateFor", (Expression<Func<List<InvoiceStatus>>>)(() => _appliedInvoiceStatusFilters));
            builder.AddAttribute(71, "DisplayName", (string)_localizer["Invoice Batch Status"]);
            builder.AddAttribute(72, "ChildContent", (RenderFragment)(options =>
            {
                // Adds one option for each InvoiceStatus value, labelled through
                // EnumExtensions.GetPropertyName.
                foreach (var value in Enum.GetValues<InvoiceStatus>())
                {
                    options.OpenComponent<MultiSelectDropdownOption<InvoiceStatus>>(73);
                    options.AddAttribute(74, "Value", value);
                    options.AddAttribute(75, "ChildContent", (RenderFragment)(option =>
                    {
                        option.AddContent(76, EnumExtensions.GetPropertyName(value));
                    }));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // AddDateFilter uses offsets +0 to +7, so bases 78 and 87 are spaced by 9 and stay
            // below the Filter button at 96.
            AddDateFilter(builder, 78, "col-2", _localizer["Invoice Date From"], _appliedInvoiceDateFromFilter,
                value => { _appliedInvoiceDateFromFilter = value; }, () => _appliedInvoiceDateFromFilter);
            AddDateFilter(builder, 87, "col-2", _localizer["Invoice Date To"], _appliedInvoiceDateToFilter,
                value => { _appliedInvoiceDateToFilter = value; }, () => _appliedInvoiceDateToFilter);

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "flex-grow-2 d-flex flex-column justify-content-center");
            builder.OpenComponent<Button>(98);
            // Calls Search directly rather than through the activity monitor, so the status view
            // does not track this search.
            builder.AddAttribute(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
            builder.AddAttribute(100, "Variant", Variant.Primary);
            builder.AddAttribute(101, "Size", ButtonSize.Small);
            builder.AddAttribute(102, "Outlined", true);
            builder.AddAttribute(103, "CssClass", "h-50");
            builder.AddAttribute(104, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Icon>(105);
                content.AddAttribute(106, "Markup", FilterIconMarkup);
                content.CloseComponent();
                content.OpenElement(108, "span");
                content.AddAttribute(109, "class", "ps-2");
                content.AddContent(110, (string)_localizer["Filter"]);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // The second filter row holds the paid-date and due-date ranges.
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "d-flex gap-3");
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "flex-grow-1 row");

            // Bases 116, 125, 134 and 143 end at 150, below the table's sequence 152.
            AddDateFilter(builder, 116, "col-3", _localizer["Marked As Paid Date From"], _appliedMarkedAsPaidDateFromFilter,
                value => { _appliedMarkedAsPaidDateFromFilter = value; }, () => _appliedMarkedAsPaidDateFromFilter);
            AddDateFilter(builder, 125, "col-3", _localizer["Marked As Paid Date To"], _appliedMarkedAsPaidDateToFilter,
                value => { _appliedMarkedAsPaidDateToFilter = value; }, () => _appliedMarkedAsPaidDateToFilter);
            AddDateFilter(builder, 134, "col-3", _localizer["Payment Due Date From"], _appliedPaymentDueDateFromFilter,
                value => { _appliedPaymentDueDateFromFilter = value; }, () => _appliedPaymentDueDateFromFilter);
            AddDateFilter(builder, 143, "col-3", _localizer["Payment Due Date To"], _appliedPaymentDueDateToFilter,
                value => { _appliedPaymentDueDateToFilter = value; }, () => _appliedPaymentDueDateToFilter);

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one nullable date input in a wrapper div with the given CSS class. The caller
        /// supplies the setter and the field expression so one helper serves all six date bounds.
        /// </summary>
        private void AddDateFilter(RenderTreeBuilder builder, int sequence, string cssClass, string label, DateTime? value,
            Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.OpenComponent<DateInput<DateTime?>>(sequence + 2);
            builder.AddAttribute(sequence + 3, "DisplayName", label);
            builder.AddAttribute(sequence + 4, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, Enter));
            builder.AddAttribute(sequence + 5, "Value", value);
            // The setter only stores the value, and Enter or the Filter button runs the search.
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(sequence + 7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Columns with ChildContent define their own cell rendering. Total and NumberOfBookings
        /// give only a Name and DisplayName, so the table renders those cells itself.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(159);
            builder.AddAttribute(160, "Name", "Date");
            builder.AddAttribute(161, "ChildContent", (RenderFragment<InvoiceIndex>)(context => cell =>
            {
                // Dates use the "d" format string through the culture provider.
                cell.AddContent(162, _cultureProvider.FormatDate(context.Date, "d"));
            }));
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(164);
            builder.AddAttribute(165, "Name", "Total");
            builder.AddAttribute(166, "DisplayName", "Total");
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(168);
            builder.AddAttribute(169, "Name", "NumberOfBookings");
            builder.AddAttribute(170, "DisplayName", "# of Bookings");
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(172);
            builder.AddAttribute(173, "Name", "MarkedAsPaidDate");
            builder.AddAttribute(174, "DisplayName", "Marked As Paid");
            builder.AddAttribute(175, "ChildContent", (RenderFragment<InvoiceIndex>)(context => cell =>
            {
                // A null date leaves the cell empty.
                if (context.MarkedAsPaidDate.HasValue)
                {
                    cell.AddContent(176, _cultureProvider.FormatDate(context.MarkedAsPaidDate.Value, "d"));
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(178);
            builder.AddAttribute(179, "Name", "PaymentDueDate");
            builder.AddAttribute(180, "DisplayName", "Payment Due");
            builder.AddAttribute(181, "ChildContent", (RenderFragment<InvoiceIndex>)(context => cell =>
            {
                if (context.PaymentDueDate.HasValue)
                {
                    cell.AddContent(182, _cultureProvider.FormatDate(context.PaymentDueDate.Value, "d"));
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(184);
            builder.AddAttribute(185, "Name", "BatchNumber");
            builder.AddAttribute(186, "ChildContent", (RenderFragment<InvoiceIndex>)(context => cell =>
            {
                cell.OpenElement(187, "a");
                // Each batch number links to the detail route for the row's Id.
                cell.AddAttribute(188, "href", "/sales/invoicebatch/" + context.Id);
                cell.AddAttribute(189, "class", "evberel-text--primary");
                cell.OpenComponent<Text>(190);
                cell.AddAttribute(191, "DisableMargin", true);
                cell.AddAttribute(192, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(193, context.BatchNumber);
                }));
                cell.CloseComponent();
                cell.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SimpleTableColumn<InvoiceIndex>>(195);
            builder.AddAttribute(196, "Name", "Status");
            builder.AddAttribute(197, "ChildContent", (RenderFragment<InvoiceIndex>)(context => cell =>
            {
                cell.OpenComponent<Chip>(198);
                cell.AddAttribute(199, "Status", InvoiceExtensions.AsChipStatus(context.Status));
                // The status name is humanized and then upper-cased, so Sent is shown as SENT.
                cell.AddAttribute(200, "DisplayValue", context.Status.ToString().Humanize().ToUpper());
                cell.AddAttribute(201, "Icon", InvoiceExtensions.AsIconMarkup(context.Status));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}

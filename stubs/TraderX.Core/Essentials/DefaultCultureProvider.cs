// Stand-in for the maker's framework (TraderX.Core), which can't be had: formats in the current culture.
using System.Globalization;
using TraderX.Core.Essentials.Shared.Services;

namespace TraderX.Core.Essentials.Client.Services;

public class DefaultCultureProvider : ICultureProvider
{
    public string FormatCurrency(decimal value) => value.ToString("C2", CultureInfo.CurrentCulture);

    public string FormatDate(DateTimeOffset date, string format) => date.ToString(format, CultureInfo.CurrentCulture);

    public string FormatOffSetDateToLocal(DateTimeOffset date, string format) => date.ToLocalTime().ToString(format, CultureInfo.CurrentCulture);
}

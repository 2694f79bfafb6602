// Stand-in for the maker's framework (TraderX.Core), which can't be had: culture-aware formatting.
namespace TraderX.Core.Essentials.Shared.Services;

public interface ICultureProvider
{
    string FormatCurrency(decimal value);
    string FormatDate(DateTimeOffset date, string format);
    string FormatOffSetDateToLocal(DateTimeOffset date, string format);
}

using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace Evberel.ChannelPortal.Components.Shared.Controls.FormElements;

public enum Operator
{
    MinusYears,
}

/// <summary>
/// Base of MinDate and MaxDate: the bound is today less the amount of years.
/// </summary>
public abstract class DateLimitAttribute : ValidationAttribute
{
    private readonly int _amount;

    protected DateLimitAttribute(Type type, Operator op, int amount, string errorMessage) : base(errorMessage)
    {
        _amount = amount;
    }

    protected DateTime Bound => DateTime.Today.AddYears(-_amount);
}

/// <summary>
/// The date must be on or before the bound (for MinusYears 18: at least 18 years ago).
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class MinDateAttribute : DateLimitAttribute
{
    public MinDateAttribute(Type type, Operator op, int amount, string errorMessage) : base(type, op, amount, errorMessage) { }

    public override bool IsValid(object? value) => value is not DateTime date || date.Date <= Bound;
}

/// <summary>
/// The date must be on or after the bound (for MinusYears 100: at most 100 years ago).
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class MaxDateAttribute : DateLimitAttribute
{
    public MaxDateAttribute(Type type, Operator op, int amount, string errorMessage) : base(type, op, amount, errorMessage) { }

    public override bool IsValid(object? value) => value is not DateTime date || date.Date >= Bound;
}

/// <summary>
/// Fails when the list is missing or empty.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class RequiredListAttribute : ValidationAttribute
{
    public override bool IsValid(object? value) => value is IEnumerable list && list.GetEnumerator().MoveNext();
}

/// <summary>
/// Marks a form property as read-only.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ReadonlyAttribute : Attribute { }

/// <summary>
/// Marks a form property as disabled.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class DisabledAttribute : Attribute { }

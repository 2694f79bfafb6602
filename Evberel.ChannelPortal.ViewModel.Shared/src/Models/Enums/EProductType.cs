/*
 * Lists the product kinds; Pass is the default zero value.
 */
using System.Text.Json.Serialization;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Enums;

public enum EProductType
    {
        Pass, 
        Ticket, 
        Event,
        Reservation,
        Extra
    }

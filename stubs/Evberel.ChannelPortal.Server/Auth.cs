// Stand-in for the Channel Portal's back end, which can't be had: sign-in with JWTs, the framework's
// Auth/SEO/content calls, and the Account and User endpoints.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.IdentityModel.Tokens;
using TraderX.Core.ContentManagement.Shared.Models;
using TraderX.Core.LocalAuthenticationModule.Shared;
using TraderX.Core.SEOModule.Shared.Models;
using TraderX.Core.UserAuthenticationModule.Shared.Models;
using P = Evberel.ChannelPortal.ViewModel.Shared.Models.Permissions.ViewModelPermissions;

namespace Evberel.ChannelPortal.Server;

/// <summary>Marks an endpoint that answers without a bearer token.</summary>
public sealed class Anonymous
{
    public static readonly Anonymous Instance = new();
}

public class Tokens
{
    private readonly SymmetricSecurityKey _key;
    private readonly TimeSpan _lifetime;

    public Tokens(IConfiguration configuration)
    {
        _key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]));
        _lifetime = TimeSpan.FromMinutes(configuration.GetValue("Jwt:Minutes", 480));
    }

    public string Issue(TradingEntityUser user, TradingEntityInfo entity, string email) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
        claims: new[] { new Claim("sub", user.UserId), new Claim("email", email), new Claim("te", entity.Id) },
        expires: DateTime.UtcNow.Add(_lifetime), signingCredentials: new SigningCredentials(_key, SecurityAlgorithms.HmacSha256)));

    /// <summary>The caller named by a valid, unexpired bearer token whose user and entity are still enabled; otherwise null.</summary>
    public Caller Read(HttpContext http, Store store)
    {
        var header = http.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        try
        {
            var principal = new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(header[7..].Trim(),
                new TokenValidationParameters { ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = _key, ClockSkew = TimeSpan.Zero }, out _);
            var user = store.Users.FirstOrDefault(u => u.UserId == principal.FindFirst("sub")?.Value);
            var entity = user == null ? null : store.EntityOf(user.UserId);
            return user?.Status == "Active" && entity?.Id == principal.FindFirst("te")?.Value && !entity.IsTradingEntityDisabled
                ? new Caller(user, entity, Store.PermissionsOf(entity, user)) : null;
        }
        catch (Exception) { return null; }
    }
}

public static partial class Endpoints
{
    public static RouteHandlerBuilder Anon(this RouteHandlerBuilder builder) => builder.WithMetadata(Anonymous.Instance);
    private static Response<T> Ok<T>(T result) => new(result);
    private static Response<T> Fail<T>(string error, T result = default) => new(error) { Result = result };

    public static void MapAccount(RouteGroupBuilder api, Store s, Tokens tokens)
    {
        api.MapPost("LocalAuthentication/SignIn", (SignInRequest r) =>
        {
            var user = s.UserByEmail(r.Email);
            var entity = user == null ? null : s.EntityOf(user.UserId);
            var ok = user != null && s.Logins[user.UserId].Password is { } password && password == r.Password && user.Status == "Active" && !entity.IsTradingEntityDisabled;
            return new SignInResponse { Succeeded = ok, Token = ok ? tokens.Issue(user, entity, s.Logins[user.UserId].Email) : null };
        }).Anon();

        api.MapGet("Authentication/Auth", () => new AuthenticationResult { UserId = s.Me.User.UserId, DisplayName = s.Me.Name, Permissions = s.Me.Perms.ToList() });

        api.MapGet("SEO/{scope}", (string scope) => Store.SeoScopes.Contains(scope)
            ? new List<SEOEntry>
            {
                new() { Name = "description", Content = $"Channel Portal - {scope}: bookings, reservations and invoices for travel agents." },
                new() { Property = "og:title", Content = $"Channel Portal - {scope}" }
            }
            : new List<SEOEntry>()).Anon();

        api.MapGet("ContentManagement/Layout", (string path) =>
            s.Layouts.Where(l => l.Path == (string.IsNullOrEmpty(path) ? "/" : path)).Select(l => new LayoutEntry { ComponentName = l.ComponentName, Model = l.Model }).ToList()).Anon();

        api.MapPost("ViewModel/Account/AccountDetailUpdate", (AccountDetailUpdateRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.LastName)) return Fail<bool>("First and last name are required.");
            s.Me.User.FirstName = r.FirstName.Trim();
            s.Me.User.LastName = r.LastName.Trim();
            return Ok(true);
        });

        api.MapPost("ViewModel/Account/PasswordReset", (ForgotPasswordRequest r) =>
        {
            if (s.UserByEmail(r.Email) is { } user) s.SendPasswordLink(user);
            return Ok(true);
        }).Anon();

        api.MapPost("ViewModel/Account/PasswordSet", (PasswordSetRequest r) =>
        {
            if (r.Token == null || !s.ResetTokens.TryGetValue(r.Token, out var entry) || entry.Expires < DateTime.UtcNow) return Fail<bool>("Invalid token.");
            if (r.NewPassword != r.ConfirmNewPassword) return Fail<bool>("The passwords do not match.");
            if ((r.NewPassword ?? "").Length < 8) return Fail<bool>("The password must be at least 8 characters long.");
            s.Logins[entry.UserId] = (s.Logins[entry.UserId].Email, r.NewPassword);
            s.ResetTokens.Remove(r.Token);
            return Ok(true);
        }).Anon();

        api.MapGet("ViewModel/User/UserDetails", () => Ok(new UserDetails
        {
            TradingEntity = new UserTradingEntity { Id = s.Me.Entity.Id, Name = s.Me.Entity.Name, IsSeller = s.Me.Entity.IsSeller, IsBuyer = s.Me.Entity.IsBuyer },
            IsTradingEntityAdmin = s.Me.User.IsAdmin,
            TradingEntityPermissions = s.Me.Perms.ToList()
        }));

        api.MapPost("ViewModel/User/Register", (TradingEntityUserCreateRequest r) =>
        {
            var entity = s.Entities.FirstOrDefault(e => e.Id == r.TradingEntityId);
            if (entity == null || !CanManageUsers(s, entity)) return Fail<TradingEntityUserCreateRequest>("You cannot add users to this trading entity.");
            if (string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.LastName) || string.IsNullOrWhiteSpace(r.EmailAddress)) return Fail<TradingEntityUserCreateRequest>("Name and e-mail address are required.");
            if (s.UserByEmail(r.EmailAddress) != null) return Fail<TradingEntityUserCreateRequest>("A user with this e-mail address already exists.");
            s.AddUser(entity, r.FirstName.Trim(), r.LastName.Trim(), r.EmailAddress.Trim(), null, false);
            return Ok(r);
        });

        api.MapPost("ViewModel/User/ChangeStatus", (TradingEntityUserStatusChangeRequest r) =>
        {
            var user = s.Users.FirstOrDefault(u => u.UserId == r.UserId);
            if (user == null || !CanManageUsers(s, s.EntityOf(user.UserId))) return Fail<bool>("User not found.");
            if (user.UserId == s.Me.User.UserId && !r.Enable) return Fail<bool>("You cannot disable your own account.");
            if (r.Enable && s.EntityOf(user.UserId).IsTradingEntityDisabled) return Fail<bool>("Enable the trading entity first.");
            user.Status = r.Enable ? "Active" : "Disabled";
            return Ok(true);
        });
    }

    /// <summary>Users are managed on the own entity with CanManageUsers, or on any entity by a seller with CanManageAgents.</summary>
    private static bool CanManageUsers(Store s, TradingEntityInfo entity) =>
        entity.Id == s.Me.Entity.Id ? s.Me.Can(P.CanManageUsers) : s.Me.Entity.IsSeller && s.Me.Can(P.CanManageAgents);
}

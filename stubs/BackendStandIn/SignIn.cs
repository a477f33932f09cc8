// Stand-in for the product's backend: the sign-in steps that follow from what a user has (--user EMAIL,WHAT...:PASSWORD):
// the second factor (its code printed here as the mail or SMS would carry it, and checked), SSO through a SAML identity
// provider played here, the support sign-in token, and the accounts a user may act for (delegations).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
	public partial class StandInServer
	{
		public const int MfaCodeSeconds = 300;
		private readonly Dictionary<Session, (string Factor, string Code, DateTime Expiry)> _mfaCodes = new Dictionary<Session, (string, string, DateTime)>();
		private readonly Dictionary<string, Account> _samlKeys = new Dictionary<string, Account>();
		private readonly Random _random = new Random();

		private void MapSignIn()
		{
			Map("GET", "api/authentication/multifactor", r => Resp.Json(new JObject { ["factors"] = new JArray(r.User.Factors.Select(f => new JObject
			{
				["id"] = f.Id,
				["factorType"] = f.To == "email" ? "email" : "sms",
				["challengeInformation"] = f.To == "email" ? r.User.Email : Masked(f.To),
			})) }));
			// Without a response: sends a code by the factor. With one: checks it, and the sign-in is complete.
			Map("POST", "api/authentication/multifactor/{factor_uuid}", r =>
			{
				var factor = r.User.Factors.FirstOrDefault(f => f.Id == r.Arg("factor_uuid"));
				if (factor.Id == null) return Resp.Error(404, "no such factor");
				var response = r.Json.Value<string>("response");
				if (string.IsNullOrEmpty(response))
				{
					var code = _random.Next(1000000).ToString("D6");
					_mfaCodes[r.Session] = (factor.Id, code, DateTime.UtcNow.AddSeconds(MfaCodeSeconds));
					Console.WriteLine($"mfa: code {code} for {r.User.Email} sent " + (factor.To == "email" ? "by mail to " + r.User.Email : "by SMS to " + factor.To));
					return Resp.Json(new JObject { ["mfa_required"] = r.Session.MfaPending });
				}
				if (!_mfaCodes.TryGetValue(r.Session, out var sent) || sent.Factor != factor.Id || sent.Code != response.Trim() || sent.Expiry < DateTime.UtcNow)
					return Resp.Error(400, "wrong or expired code");
				_mfaCodes.Remove(r.Session);
				r.Session.MfaPending = false;
				return Resp.Json(new JObject { ["mfa_required"] = false, ["scope"] = "user", ["wasBackupCode"] = false });
			});
			// A one-time token that opens the web app signed in as this user (support mode); it is also a sign-in code.
			Map("GET", "api/authentication/login/support", r =>
			{
				var jwt = Tokens.New();
				_codes[jwt] = r.User;
				return Resp.Json(new JObject { ["jwt"] = jwt });
			});

			// SSO: a user with SSO is sent to the identity provider, which sends the browser back to the web app with a SAML key.
			Map("GET", "api/sso/saml", r => SsoAccount(r.Query["email_address"]) is Account account
				? Resp.Json(new JObject { ["redirectUrl"] = BaseUrl + "sso/idp?email_address=" + Uri.EscapeDataString(account.Email), ["forceRedirect"] = account.SsoForced })
				: Resp.Error(404, "no SSO for " + r.Query["email_address"]), open: true);
			// The identity provider: it knows the user (as the desktop's own sign-in would) and returns to {web app}login/sso/{key}.
			Map("GET", "sso/idp", r =>
			{
				if (!(SsoAccount(r.Query["email_address"]) is Account account)) return Resp.Error(404, "unknown at the identity provider");
				var key = Tokens.New();
				_samlKeys[key] = account;
				var back = Resp.Empty(302);
				back.Headers["Location"] = BaseUrl + "login/sso/" + key;
				return back;
			}, open: true);
			// The first SSO sign-in of an account that has a password links the two: it needs that password (409 without, 403 wrong).
			Map("PUT", "api/sso/saml/adopt_saml_key", r =>
			{
				var key = r.Json.Value<string>("samlResponseJwt") ?? "";
				if (!_samlKeys.TryGetValue(key, out var account)) return Resp.Error(401, "unknown SAML key");
				if (account.Password != null && !account.SsoAdopted)
				{
					var password = r.Json.Value<string>("password");
					if (string.IsNullOrEmpty(password)) return Resp.Json(new JObject { ["email"] = account.Email }, 409);
					if (password != account.Password) return Resp.Json(new JObject { ["email"] = account.Email }, 403);
				}
				account.SsoAdopted = true;
				_samlKeys.Remove(key);
				_codes[key] = account;
				return Resp.Empty(200);
			}, open: true);

			// The user's own profile and those of the accounts it may act for.
			Map("GET", "api/delegations", r => Resp.Json(new JObject
			{
				["items"] = new JArray(new[] { r.User }.Concat(Accounts.Where(a => a.Delegates.Contains(r.User.Email))).Select(a =>
				{
					var profile = (JObject)a.Profile.DeepClone();
					profile["aliases"] = new JArray(a.Aliases);
					return profile;
				})),
			}));
		}

		private Account SsoAccount(string email) => Accounts.FirstOrDefault(a => a.Sso && a.Email == (email ?? "").Trim().ToLowerInvariant());
	}
}

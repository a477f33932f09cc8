/*
 * Runs the API client's resource calls against LocalBackend, which answers each request with the
 * status and body queued by Answer and records the request's method, path, raw URL, body and
 * Authorization header. Each test queues one answer, makes the call, then awaits the task Answer
 * returned before it reads what the backend recorded. Most tests build the client straight over an
 * HttpClient whose BaseAddress is the backend. The Sign tests use SignApiClient instead, which
 * builds the client through dependency injection the way the add-in configures it. The tests that
 * only check validators make no request at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Authentication.Login;
using Melvimex.Communication.Sign.Models;
using Melvimex.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melvimex.Tests.Api
{
	/// <summary>
	/// Resource calls of the API client against a listener on localhost that plays the backend.
	/// </summary>
	public class ApiClientTests
	{
		/// <summary>The client as the add-in configures it, with the Sign API at the local backend.</summary>
		private static ApiClient SignApiClient(LocalBackend backend)
		{
			// Only the Sign API address points at the backend; the main API address is set
			// elsewhere, so a request sent there would not be recorded by this backend.
			var services = new ServiceCollection()
				.AddHttpClient()
				.Configure<SystemConfiguration>(c => { c.MelvimexApi = "http://localhost:1/api/"; c.SignApi = backend.BaseAddress.ToString(); })
				.BuildServiceProvider();
			// The token is set here because the Sign tests expect a Bearer header on each call.
			return new ApiClient(services.GetRequiredService<System.Net.Http.IHttpClientFactory>(), services.GetRequiredService<IOptionsMonitor<SystemConfiguration>>()) { OAuthAccessToken = "eyJa.eyJb.sig" };
		}

		private static PostRequestParameter PasswordLogin() => new PostRequestParameter
		{
			GrantType = EGrantType.Password,
			Username = "jane@example.com",
			Password = "secret pw",
			ClientId = "outlook",
		};

		[Fact]
		public async Task LoginPostsTheFormAndReadsTheTokens()
		{
			using (var backend = new LocalBackend())
			using (var http = new HttpClient { BaseAddress = backend.BaseAddress })
			{
				var client = new ApiClient(http);
				// The JSON here is a complete token answer, so the Validate check further down can
				// pass on it.
				var answered = backend.Answer(HttpStatusCode.OK,
					"{\"access_token\":\"eyJa.eyJb.sig\",\"refresh_token\":\"eyJc.eyJd.sig\",\"token_type\":\"bearer\",\"expires_in\":3600," +
					"\"scope\":\"api\",\"accountId\":\"acc-1\",\"sessionId\":\"s-1\",\"username\":\"jane@example.com\"}");

				var response = await client.Authentication.Login.Post(PasswordLogin());
				await answered;

				Assert.Equal("POST", backend.Method);
				Assert.Equal("/api/authentication/login", backend.Path);
				// The client form-encodes the body in a fixed field order: '@' becomes %40 and the
				// space becomes '+'. It also adds melvimex_session_duration=0, which PasswordLogin
				// never sets.
				Assert.Equal("grant_type=password&username=jane%40example.com&password=secret+pw&client_id=outlook&melvimex_session_duration=0", backend.Body);
				// Login goes out without an Authorization header because this client was given no
				// token.
				Assert.Null(backend.Authorization);
				Assert.True(response.IsOK);
				Assert.Equal("eyJa.eyJb.sig", response.ContentOK.AccessToken);
				Assert.Equal(3600, response.ContentOK.ExpiresIn);
				Assert.True(response.ContentOK.Validate());
				Assert.Null(response.ContentBadRequest);
			}
		}

		[Fact]
		public async Task RefusedLoginComesBackAsTypedError()
		{
			using (var backend = new LocalBackend())
			using (var http = new HttpClient { BaseAddress = backend.BaseAddress })
			{
				var client = new ApiClient(http);
				var answered = backend.Answer(HttpStatusCode.BadRequest,
					"{\"error\":\"invalid_grant\",\"error_description\":\"Wrong password\"}");

				var response = await client.Authentication.Login.Post(PasswordLogin());
				await answered;

				Assert.False(response.IsOK);
				Assert.Null(response.ContentOK);
				// The error string "invalid_grant" in the body is mapped onto the enum value
				// InvalidGrant.
				Assert.Equal(EOauthErrorEnum.InvalidGrant, response.ContentBadRequest.Error);
				Assert.Equal("Wrong password", response.ContentBadRequest.ErrorDescription);
			}
		}

		[Fact]
		public void TokensThatBreakTheValidatorsAreRejected()
		{
			var content = new PostOKContent
			{
				AccessToken = "not-a-token", RefreshToken = "eyJc.eyJd.sig", TokenType = "bearer", ExpiresIn = 3600,
				Scope = "api", AccountId = "acc-1", SessionId = "s-1", Username = "jane@example.com",
			};
			// A token without the dotted three-part form fails. After that is fixed, an ExpiresIn
			// of 0 still fails on its own.
			Assert.False(content.Validate());

			content.AccessToken = "eyJa.eyJb.sig";
			content.ExpiresIn = 0;
			Assert.False(content.Validate());
		}

		[Fact]
		public void AValueThatIsAMultipleOfAFractionalStepPassesTheNumberCheck()
		{
			// With 0.1 as the step, 0.3 should pass. In doubles, 0.3 % 0.1 is about
			// 0.09999999999999998 rather than 0, so a plain remainder test would reject it.
			Assert.True(new Melvimex.Communication.Api.Base.ValidatorNumber(0.1, null, false, null, false, true).Validate(0.3));
		}

		[Fact]
		public void AnOrdinaryPhoneNumberPassesTheCheckOfThePhoneValidationBody()
		{
			Assert.True(new Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate.PutRequestParameter { PhoneNumber = "+31612345678" }.Validate());
		}

		[Fact]
		public async Task SecuredCallsNeedATokenAndSendItAsBearer()
		{
			using (var backend = new LocalBackend())
			using (var http = new HttpClient { BaseAddress = backend.BaseAddress })
			{
				var client = new ApiClient(http);
				// Without a token, the secured call throws before any request is sent, so no
				// answer has to be queued for it.
				await Assert.ThrowsAsync<InvalidOperationException>(() => client.Labels.Get("a b"));

				client.OAuthAccessToken = "eyJa.eyJb.sig";
				var answered = backend.Answer(HttpStatusCode.OK, "{\"items\":[{},{}]}");
				var response = await client.Labels.Get("a b");
				await answered;

				Assert.Equal("GET", backend.Method);
				Assert.Equal("/api/labels", backend.Path);
				Assert.Equal("Bearer eyJa.eyJb.sig", backend.Authorization);
				// Each of the two empty objects in "items" counts as one item.
				Assert.Equal(2, response.ContentOK.Items.Count);
			}
		}
		[Fact]
		public async Task SignCardPostsTheDocumentsToTheSignApiAndReturnsTheCard()
		{
			using (var backend = new LocalBackend())
			{
				var client = SignApiClient(backend);
				var answered = backend.Answer(HttpStatusCode.OK, "<div>card</div>");

				var response = await client.Sign.Card.Post(new Melvimex.Communication.Sign.Resources.Card.PostRequestParameter
				{
					CardDocumentInfos = new List<CardDocumentInfo> { new CardDocumentInfo { Filename = "offer.pdf", Uuid = "doc-1" } }
				}, null, HttpCompletionOption.ResponseContentRead);
				await answered;

				Assert.Equal("POST", backend.Method);
				// The expected path has "api" twice: once from the Sign API address and once from
				// the resource path.
				Assert.Equal("/api/api/v1/card", backend.Path);
				Assert.Equal("Bearer eyJa.eyJb.sig", backend.Authorization);
				// The JSON uses camelCase names and puts uuid before filename, which is the
				// model's order rather than the order of the initializer above.
				Assert.Equal("{\"cardDocumentInfos\":[{\"uuid\":\"doc-1\",\"filename\":\"offer.pdf\"}]}", backend.Body);
				Assert.True(response.IsOK);
				Assert.Equal("<div>card</div>", await response.RawContent.ReadAsStringAsync());
			}
		}

		[Fact]
		public async Task SigningADocumentFieldRaisesNoValidationError()
		{
			using (var backend = new LocalBackend())
			{
				var client = SignApiClient(backend);
				object failed = null;
				// The hook records any body that fails validation. The test expects an empty
				// DocumentField to leave it null.
				client.OnValidationError = body => failed = body;
				var answered = backend.Answer(HttpStatusCode.OK, "{}");

				var response = await client.Sign.Document.Id.Sign.Post("doc-1", new Melvimex.Communication.Sign.Resources.Document.Id.Sign.PostRequestParameter { DocumentField = new DocumentField() });
				await answered;

				Assert.Equal("/api/api/v1/document/doc-1/sign", backend.Path);
				Assert.Null(failed);
			}
		}

		[Fact]
		public async Task ContactLookupSendsAnAddressWithAQuestionMarkWhole()
		{
			using (var backend = new LocalBackend())
			using (var http = new HttpClient { BaseAddress = backend.BaseAddress })
			{
				var client = new ApiClient(http) { OAuthAccessToken = "eyJa.eyJb.sig" };
				var answered = backend.Answer(HttpStatusCode.NotFound, "{}");

				await client.Contacts.EmailByAddress.Get("sales?eu@example.com");
				await answered;

				Assert.Equal("GET", backend.Method);
				// The path is cut at the first raw '?' before it is unescaped. If the client had
				// sent the '?' unescaped, only "/api/contacts/sales" would remain and the
				// assertion would fail.
				Assert.Equal("/api/contacts/sales?eu@example.com", Uri.UnescapeDataString(backend.RawUrl.Split('?')[0]));
			}
		}

		[Fact]
		public async Task CountriesWithANullMemberStillLoad()
		{
			using (var backend = new LocalBackend())
			using (var http = new HttpClient { BaseAddress = backend.BaseAddress })
			{
				var client = new ApiClient(http) { OAuthAccessToken = "eyJa.eyJb.sig" };
				var answered = backend.Answer(HttpStatusCode.OK, "{\"NL\":\"Netherlands\",\"XK\":null}");

				var response = await client.Geo.Countries.Get();
				await answered;

				Assert.Equal("Netherlands", response.ContentOK.AdditionalProperties["NL"]);
				// The null country value loads as a null entry instead of making the whole
				// response fail.
				Assert.Null(response.ContentOK.AdditionalProperties["XK"]);
			}
		}

		[Fact]
		public async Task SignReportSendsTheGrantTokenIntact()
		{
			using (var backend = new LocalBackend())
			{
				var client = SignApiClient(backend);
				var answered = backend.Answer(HttpStatusCode.OK, "{\"valid\":true}");

				await client.Sign.Document.Id.Validate.Get("doc-1", "k1+/a&b=");
				await answered;

				Assert.Equal("/api/api/v1/document/doc-1/validate", backend.Path);
				// Single fails if the '&' in the token was sent raw, because the query would then
				// split into "downloadGrantToken=k1+/a" and "b=".
				var parameter = Assert.Single(backend.RawUrl.Substring(backend.RawUrl.IndexOf('?') + 1).Split('&'));
				Assert.Equal("downloadGrantToken=k1+/a&b=", Uri.UnescapeDataString(parameter));
			}
		}
	}
}

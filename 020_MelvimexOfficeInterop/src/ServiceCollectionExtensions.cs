/*
 * Registers this library's Outlook interop services in a dependency injection container and
 * returns the same collection for chaining. The aliases map short names onto concrete classes in
 * the Mail, Messages, Folders and Recipients sub-namespaces, so the registrations below can pair
 * them with their interfaces. Lifetimes differ: the application wrapper and the COM releasing
 * services are singletons, the stores, providers and utilities are scoped, and
 * PropertyAccessorUtils is transient.
 */
using FolderStore = Melvimex.Office.Interop.Folders.FolderStore;
using MailStore = Melvimex.Office.Interop.Mail.MailStore;
using RecipientsStore = Melvimex.Office.Interop.Recipients.RecipientStore;
using BookmarksStore = Melvimex.Office.Interop.Mail.BookmarksStore;
using UserPropertyStore = Melvimex.Office.Interop.Mail.UserPropertyStore;
using RdoUserPropertyStore = Melvimex.Office.Interop.Mail.RdoUserPropertyStore;
using UserPropertyValueCacheProvider = Melvimex.Office.Interop.Mail.UserPropertyValueCacheProvider;
using MailHeaderStore = Melvimex.Office.Interop.Mail.MailHeaderStore;
using MailHeaderValueCacheProvider = Melvimex.Office.Interop.Mail.MailHeaderValueCacheProvider;
using MailBodyProvider = Melvimex.Office.Interop.Mail.MailBodyProvider;
using MailPropertyStore = Melvimex.Office.Interop.Mail.MailPropertyStore;
using MailUtilities = Melvimex.Office.Interop.Mail.MailUtilities;
using MailIconUtilities = Melvimex.Office.Interop.Mail.MailIconUtilities;
using EmailAddressUtilities = Melvimex.Office.Interop.Mail.EmailAddressUtilities;
using EmailAddressCacheProvider = Melvimex.Office.Interop.Mail.EmailAddressCacheProvider;
using MailIconIndexResolver = Melvimex.Office.Interop.Mail.MailIconIndexResolver;
using CurrentMessageManager = Melvimex.Office.Interop.Messages.CurrentMessageManager;
using MelvimexMessageFactory = Melvimex.Office.Interop.Messages.MelvimexMessageFactory;
using MelvimexDraftMessageFactory = Melvimex.Office.Interop.Messages.MelvimexDraftMessageFactory;
using MelvimexMessageCacheProvider = Melvimex.Office.Interop.Messages.MelvimexMessageCacheProvider;
using MelvimexMessageIdResolver = Melvimex.Office.Interop.Messages.MelvimexMessageIdResolver;
using MelvimexDraftMessageUpdater = Melvimex.Office.Interop.Messages.MelvimexDraftMessageUpdater;
using MailSaveProvider = Melvimex.Office.Interop.Mail.MailSaveProvider;
using PropertyAccessorUtils = Melvimex.Office.Interop.Mail.PropertyAccessorUtils;
using PhoneNumberProvider = Melvimex.Office.Interop.Recipients.PhoneNumberProvider;

using Microsoft.Extensions.DependencyInjection;
using Outlook = Microsoft.Office.Interop.Outlook;

using Melvimex.Recipients;
using Melvimex.Folders;

namespace Melvimex.Office.Interop
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Calling this twice on one collection adds second registrations, and when a single
        /// service is resolved the later one wins.
        /// </summary>
        public static IServiceCollection AddMelvimexOfficeInteropServices(this IServiceCollection services, Outlook._Application application)
        {
            // Registered as a prebuilt instance, so every scope shares this one wrapper around the
            // given application, and the container never constructs it.
            services.AddSingleton<IOutlookApplication>(new OutlookApplication(application));

            // ComObjectReleaser needs an ILogger<ComObjectReleaser>, so logging must also be
            // registered in this collection for these singletons to resolve.
            services.AddSingleton<IComObjectReleaser, ComObjectReleaser>();
            // ComObjectManager receives the singleton releaser through its constructor, so all
            // releases go through that one instance and its single lock.
            services.AddSingleton<IComObjectManager, ComObjectManager>();
            // global:: is needed because inside Melvimex.Office.Interop, Redemption resolves to
            // Melvimex.Office.Interop.Redemption, while RedemptionStore lives in the top-level
            // Redemption namespace. Scoped, so each scope gets its own store, and each
            // CreateSession call opens a new session.
            services.AddScoped<Redemption.IRedemptionStore, global::Redemption.RedemptionStore>();
            // Scoped services get one instance per scope. Resolving them from the root provider
            // instead ties them to the root's lifetime.
            services.AddScoped<IFolderStore, FolderStore>();
            // Inside Melvimex.Office.Interop, the Mail. prefix resolves to
            // Melvimex.Office.Interop.Mail, the namespace the aliases point into; the Messages.
            // and Recipients. prefixes resolve the same way.
            services.AddScoped<Mail.IMailStore,MailStore> ();
            services.AddScoped<IRecipientStore, RecipientsStore>();
            services.AddScoped<Mail.IBookmarksStore, BookmarksStore>();
            services.AddScoped<Mail.IUserPropertyStore, UserPropertyStore>();
            services.AddScoped<Mail.IRdoUserPropertyStore, RdoUserPropertyStore>();
            services.AddScoped<Mail.IUserPropertyValueCacheProvider, UserPropertyValueCacheProvider>();
            services.AddScoped<Mail.IMailHeaderStore, MailHeaderStore>();
            services.AddScoped<Mail.IMailHeaderValueCacheProvider, MailHeaderValueCacheProvider>();
            services.AddScoped<Mail.IMailBodyProvider, MailBodyProvider>();
            services.AddScoped<Mail.IMailPropertyStore, MailPropertyStore>();
            services.AddScoped<Recipients.IPhoneNumberProvider, PhoneNumberProvider>();
            services.AddScoped<Mail.IMailUtilities, MailUtilities>();
            services.AddScoped<Mail.IMailIconUtilities, MailIconUtilities>();
            services.AddScoped<Mail.IMailSaveProvider, MailSaveProvider>();
            services.AddScoped<Messages.IMelvimexDraftMessageUpdater, MelvimexDraftMessageUpdater>();
            services.AddScoped<Mail.IEmailAddressUtilities, EmailAddressUtilities>();
            services.AddScoped<Mail.IEmailAddressCacheProvider, EmailAddressCacheProvider>();
            services.AddScoped<Mail.IMailIconIndexResolver, MailIconIndexResolver>();
            services.AddScoped<Messages.ICurrentMessageManager, CurrentMessageManager>();
            services.AddScoped<Messages.IMelvimexMessageFactory, MelvimexMessageFactory>();
            services.AddScoped<Messages.IMelvimexDraftMessageFactory, MelvimexDraftMessageFactory>();
            services.AddScoped<Messages.IMelvimexMessageCacheProvider, MelvimexMessageCacheProvider>();
            services.AddScoped<Messages.IMelvimexMessageIdResolver, MelvimexMessageIdResolver>();

            // Transient, so each resolution creates a new PropertyAccessorUtils instance.
            services.AddTransient<Mail.IPropertyAccessorUtils, PropertyAccessorUtils>();

            return services;
        }
    }
}

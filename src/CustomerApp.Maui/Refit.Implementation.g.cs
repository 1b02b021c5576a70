using CustomerApp.Enums;
using CustomerApp.Enums.Charge;
using CustomerApp.Models;
using CustomerApp.Models.Dashboard;
using CustomerApp.Models.Requests;
using CustomerApp.Models.User;
using CustomerApp.Models.Charge;
using CustomerApp.Services.Api;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Reflection;
using Refit;
#pragma warning disable
namespace Refit.Implementation {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [global::CustomerAppRefitInternalGenerated.Preserve]
    [Obfuscation(Exclude=true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIGatewayApi 
            : CustomerApp.Services.Api.IGatewayApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIGatewayApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>> GetDashboard()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetDashboard", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>> GetMot(string registration)
            {
                var arguments = new object[] {registration};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetMot", new Type[] { typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Branch[]>> GetBranches()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBranches", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Branch[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateMileage(global::CustomerApp.Models.MileagePayload mileagePayload)
            {
                var arguments = new object[] {mileagePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileage", new Type[] { typeof(global::CustomerApp.Models.MileagePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> MarkFinanceComplete(global::CustomerApp.Models.User.FinanceCompletePayload financeCompletePayload)
            {
                var arguments = new object[] {financeCompletePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("MarkFinanceComplete", new Type[] { typeof(global::CustomerApp.Models.User.FinanceCompletePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> AddAService(global::CustomerApp.Models.Requests.AddAServicePayload addAServicePayload)
            {
                var arguments = new object[] {addAServicePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("AddAService", new Type[] { typeof(global::CustomerApp.Models.Requests.AddAServicePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateRegistration(global::CustomerApp.Models.Requests.UpdateRegistrationPayload updateRegistrationPayload)
            {
                var arguments = new object[] {updateRegistrationPayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRegistration", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateRegistrationPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> ArchiveVehicle(global::CustomerApp.Models.Requests.ArchiveVehiclePayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("ArchiveVehicle", new Type[] { typeof(global::CustomerApp.Models.Requests.ArchiveVehiclePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateTaxReminderDate(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload updateTaxReminderDate)
            {
                var arguments = new object[] {updateTaxReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateTaxReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateInsuranceReminderDate(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload updateInsuranceReminderDate)
            {
                var arguments = new object[] {updateInsuranceReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> SelectGift(global::CustomerApp.Models.GiftSelectionPayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("SelectGift", new Type[] { typeof(global::CustomerApp.Models.GiftSelectionPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>> global::CustomerApp.Services.Api.IGatewayApi.GetDashboard()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetDashboard", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>> global::CustomerApp.Services.Api.IGatewayApi.GetMot(string registration)
            {
                var arguments = new object[] {registration};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetMot", new Type[] { typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Branch[]>> global::CustomerApp.Services.Api.IGatewayApi.GetBranches()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBranches", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Branch[]>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.UpdateMileage(global::CustomerApp.Models.MileagePayload mileagePayload)
            {
                var arguments = new object[] {mileagePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileage", new Type[] { typeof(global::CustomerApp.Models.MileagePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.MarkFinanceComplete(global::CustomerApp.Models.User.FinanceCompletePayload financeCompletePayload)
            {
                var arguments = new object[] {financeCompletePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("MarkFinanceComplete", new Type[] { typeof(global::CustomerApp.Models.User.FinanceCompletePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.AddAService(global::CustomerApp.Models.Requests.AddAServicePayload addAServicePayload)
            {
                var arguments = new object[] {addAServicePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("AddAService", new Type[] { typeof(global::CustomerApp.Models.Requests.AddAServicePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.UpdateRegistration(global::CustomerApp.Models.Requests.UpdateRegistrationPayload updateRegistrationPayload)
            {
                var arguments = new object[] {updateRegistrationPayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRegistration", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateRegistrationPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.ArchiveVehicle(global::CustomerApp.Models.Requests.ArchiveVehiclePayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("ArchiveVehicle", new Type[] { typeof(global::CustomerApp.Models.Requests.ArchiveVehiclePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.UpdateTaxReminderDate(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload updateTaxReminderDate)
            {
                var arguments = new object[] {updateTaxReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateTaxReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.UpdateInsuranceReminderDate(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload updateInsuranceReminderDate)
            {
                var arguments = new object[] {updateInsuranceReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IGatewayApi.SelectGift(global::CustomerApp.Models.GiftSelectionPayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("SelectGift", new Type[] { typeof(global::CustomerApp.Models.GiftSelectionPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiINotificationApi 
            : CustomerApp.Services.Api.INotificationApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiINotificationApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<string>> UpsertHubDevice(global::CustomerApp.Models.UpsertInstallationRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpsertHubDevice", new Type[] { typeof(global::CustomerApp.Models.UpsertInstallationRequest) });
                return (Task<ApiResponse<string>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> DeleteHubDevice(string installationId)
            {
                var arguments = new object[] {installationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteHubDevice", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>> NotificationSync(global::CustomerApp.Models.NotificationLastSyncRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationSync", new Type[] { typeof(global::CustomerApp.Models.NotificationLastSyncRequest) });
                return (Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> NotificationsDelete()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationsDelete", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> NotificationDelete(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationDelete", new Type[] { typeof(int) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>> GetNotifications()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetNotifications", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<int>> SetNotificationRead(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("SetNotificationRead", new Type[] { typeof(int) });
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<int>> GetUnreadNotificationCount()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetUnreadNotificationCount", Array.Empty<Type>());
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateMileageNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileageNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateMotNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMotNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateServicingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateServicingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateInsuranceNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateRoadTaxNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRoadTaxNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateMarketingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMarketingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            Task<ApiResponse<string>> global::CustomerApp.Services.Api.INotificationApi.UpsertHubDevice(global::CustomerApp.Models.UpsertInstallationRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpsertHubDevice", new Type[] { typeof(global::CustomerApp.Models.UpsertInstallationRequest) });
                return (Task<ApiResponse<string>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.DeleteHubDevice(string installationId)
            {
                var arguments = new object[] {installationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteHubDevice", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>> global::CustomerApp.Services.Api.INotificationApi.NotificationSync(global::CustomerApp.Models.NotificationLastSyncRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationSync", new Type[] { typeof(global::CustomerApp.Models.NotificationLastSyncRequest) });
                return (Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.NotificationsDelete()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationsDelete", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.NotificationDelete(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationDelete", new Type[] { typeof(int) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>> global::CustomerApp.Services.Api.INotificationApi.GetNotifications()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetNotifications", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>>)func(Client, arguments);
            }
            Task<ApiResponse<int>> global::CustomerApp.Services.Api.INotificationApi.SetNotificationRead(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("SetNotificationRead", new Type[] { typeof(int) });
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }
            Task<ApiResponse<int>> global::CustomerApp.Services.Api.INotificationApi.GetUnreadNotificationCount()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetUnreadNotificationCount", Array.Empty<Type>());
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateMileageNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileageNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateMotNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMotNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateServicingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateServicingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateInsuranceNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateRoadTaxNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRoadTaxNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.INotificationApi.UpdateMarketingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMarketingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIUserApi 
            : CustomerApp.Services.Api.IUserApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIUserApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> ChangePassword()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("ChangePassword", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> ForgotPassword(global::CustomerApp.Models.ForgotPassword content)
            {
                var arguments = new object[] {content};
                var func = requestBuilder.BuildRestResultFuncForMethod("ForgotPassword", new Type[] { typeof(global::CustomerApp.Models.ForgotPassword) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IUserApi.ChangePassword()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("ChangePassword", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IUserApi.ForgotPassword(global::CustomerApp.Models.ForgotPassword content)
            {
                var arguments = new object[] {content};
                var func = requestBuilder.BuildRestResultFuncForMethod("ForgotPassword", new Type[] { typeof(global::CustomerApp.Models.ForgotPassword) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiISupportApi 
            : CustomerApp.Services.Api.ISupportApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiISupportApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> SubmitSupportForm(global::CustomerApp.Models.SupportFormRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("SubmitSupportForm", new Type[] { typeof(global::CustomerApp.Models.SupportFormRequest) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.ISupportApi.SubmitSupportForm(global::CustomerApp.Models.SupportFormRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("SubmitSupportForm", new Type[] { typeof(global::CustomerApp.Models.SupportFormRequest) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIValuationApi 
            : CustomerApp.Services.Api.IValuationApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIValuationApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>> GetQuickValuation(global::CustomerApp.Models.ValuationRequest request)
            {
                var arguments = new object[] {request};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetQuickValuation", new Type[] { typeof(global::CustomerApp.Models.ValuationRequest) });
                return (Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>>)func(Client, arguments);
            }

            Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>> global::CustomerApp.Services.Api.IValuationApi.GetQuickValuation(global::CustomerApp.Models.ValuationRequest request)
            {
                var arguments = new object[] {request};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetQuickValuation", new Type[] { typeof(global::CustomerApp.Models.ValuationRequest) });
                return (Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiISalesAgreementApi 
            : CustomerApp.Services.Api.ISalesAgreementApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiISalesAgreementApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> FetchSalesAgreement(string orderId)
            {
                var arguments = new object[] {orderId};
                var func = requestBuilder.BuildRestResultFuncForMethod("FetchSalesAgreement", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.ISalesAgreementApi.FetchSalesAgreement(string orderId)
            {
                var arguments = new object[] {orderId};
                var func = requestBuilder.BuildRestResultFuncForMethod("FetchSalesAgreement", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIVehicleImageApi 
            : CustomerApp.Services.Api.IVehicleImageApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIVehicleImageApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
                    
            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>> ImageRegistrationSearch(global::CustomerApp.Models.Requests.ImageRegPayload requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("ImageRegistrationSearch", new Type[] { typeof(global::CustomerApp.Models.Requests.ImageRegPayload) });
                return (Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>>)func(Client, arguments);
            }

            Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>> global::CustomerApp.Services.Api.IVehicleImageApi.ImageRegistrationSearch(global::CustomerApp.Models.Requests.ImageRegPayload requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("ImageRegistrationSearch", new Type[] { typeof(global::CustomerApp.Models.Requests.ImageRegPayload) });
                return (Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>>)func(Client, arguments);
            }
        }
        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIApi 
            : CustomerApp.Services.Api.IApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            Task<ApiResponse<string>> CustomerApp.Services.Api.INotificationApi.UpsertHubDevice(global::CustomerApp.Models.UpsertInstallationRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpsertHubDevice", new Type[] { typeof(global::CustomerApp.Models.UpsertInstallationRequest) });
                return (Task<ApiResponse<string>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.DeleteHubDevice(string installationId)
            {
                var arguments = new object[] {installationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteHubDevice", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>> CustomerApp.Services.Api.INotificationApi.NotificationSync(global::CustomerApp.Models.NotificationLastSyncRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationSync", new Type[] { typeof(global::CustomerApp.Models.NotificationLastSyncRequest) });
                return (Task<ApiResponse<System.Collections.Generic.List<global::CustomerApp.Models.Notification>>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.NotificationsDelete()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationsDelete", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.NotificationDelete(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("NotificationDelete", new Type[] { typeof(int) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>> CustomerApp.Services.Api.INotificationApi.GetNotifications()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetNotifications", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.NotificationSettingsResponse>>)func(Client, arguments);
            }
            Task<ApiResponse<int>> CustomerApp.Services.Api.INotificationApi.SetNotificationRead(int notificationId)
            {
                var arguments = new object[] {notificationId};
                var func = requestBuilder.BuildRestResultFuncForMethod("SetNotificationRead", new Type[] { typeof(int) });
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }
            Task<ApiResponse<int>> CustomerApp.Services.Api.INotificationApi.GetUnreadNotificationCount()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetUnreadNotificationCount", Array.Empty<Type>());
                return (Task<ApiResponse<int>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateMileageNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileageNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateMotNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMotNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateServicingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateServicingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateInsuranceNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateRoadTaxNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRoadTaxNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.INotificationApi.UpdateMarketingNotification(System.Collections.Generic.Dictionary<string, string> requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMarketingNotification", new Type[] { typeof(System.Collections.Generic.Dictionary<string, string>) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IUserApi.ChangePassword()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("ChangePassword", Array.Empty<Type>());
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IUserApi.ForgotPassword(global::CustomerApp.Models.ForgotPassword content)
            {
                var arguments = new object[] {content};
                var func = requestBuilder.BuildRestResultFuncForMethod("ForgotPassword", new Type[] { typeof(global::CustomerApp.Models.ForgotPassword) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.ISupportApi.SubmitSupportForm(global::CustomerApp.Models.SupportFormRequest requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("SubmitSupportForm", new Type[] { typeof(global::CustomerApp.Models.SupportFormRequest) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>> CustomerApp.Services.Api.IGatewayApi.GetDashboard()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetDashboard", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.DashboardData>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>> CustomerApp.Services.Api.IGatewayApi.GetMot(string registration)
            {
                var arguments = new object[] {registration};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetMot", new Type[] { typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Dashboard.MotData>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Branch[]>> CustomerApp.Services.Api.IGatewayApi.GetBranches()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBranches", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Branch[]>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.UpdateMileage(global::CustomerApp.Models.MileagePayload mileagePayload)
            {
                var arguments = new object[] {mileagePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateMileage", new Type[] { typeof(global::CustomerApp.Models.MileagePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.MarkFinanceComplete(global::CustomerApp.Models.User.FinanceCompletePayload financeCompletePayload)
            {
                var arguments = new object[] {financeCompletePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("MarkFinanceComplete", new Type[] { typeof(global::CustomerApp.Models.User.FinanceCompletePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.AddAService(global::CustomerApp.Models.Requests.AddAServicePayload addAServicePayload)
            {
                var arguments = new object[] {addAServicePayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("AddAService", new Type[] { typeof(global::CustomerApp.Models.Requests.AddAServicePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.UpdateRegistration(global::CustomerApp.Models.Requests.UpdateRegistrationPayload updateRegistrationPayload)
            {
                var arguments = new object[] {updateRegistrationPayload};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateRegistration", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateRegistrationPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.ArchiveVehicle(global::CustomerApp.Models.Requests.ArchiveVehiclePayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("ArchiveVehicle", new Type[] { typeof(global::CustomerApp.Models.Requests.ArchiveVehiclePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.UpdateTaxReminderDate(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload updateTaxReminderDate)
            {
                var arguments = new object[] {updateTaxReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateTaxReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateTaxReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.UpdateInsuranceReminderDate(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload updateInsuranceReminderDate)
            {
                var arguments = new object[] {updateInsuranceReminderDate};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateInsuranceReminderDate", new Type[] { typeof(global::CustomerApp.Models.Requests.UpdateInsuranceReminderDatePayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IGatewayApi.SelectGift(global::CustomerApp.Models.GiftSelectionPayload payload)
            {
                var arguments = new object[] {payload};
                var func = requestBuilder.BuildRestResultFuncForMethod("SelectGift", new Type[] { typeof(global::CustomerApp.Models.GiftSelectionPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>> CustomerApp.Services.Api.IValuationApi.GetQuickValuation(global::CustomerApp.Models.ValuationRequest request)
            {
                var arguments = new object[] {request};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetQuickValuation", new Type[] { typeof(global::CustomerApp.Models.ValuationRequest) });
                return (Task<ApiResponse<global::CustomerApp.Models.ValuationResponse>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.ISalesAgreementApi.FetchSalesAgreement(string orderId)
            {
                var arguments = new object[] {orderId};
                var func = requestBuilder.BuildRestResultFuncForMethod("FetchSalesAgreement", new Type[] { typeof(string) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>> CustomerApp.Services.Api.IVehicleImageApi.ImageRegistrationSearch(global::CustomerApp.Models.Requests.ImageRegPayload requestModel)
            {
                var arguments = new object[] {requestModel};
                var func = requestBuilder.BuildRestResultFuncForMethod("ImageRegistrationSearch", new Type[] { typeof(global::CustomerApp.Models.Requests.ImageRegPayload) });
                return (Task<ApiResponse<global::CustomerApp.Models.ImageSearchResponse>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>> CustomerApp.Services.Api.IChargeApi.GetChargerAvailability(System.Guid locationId, global::CustomerApp.Enums.Charge.ConnectorType connectorType, System.DateOnly date)
            {
                var arguments = new object[] {locationId, connectorType, date};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargerAvailability", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Enums.Charge.ConnectorType), typeof(System.DateOnly) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>> CustomerApp.Services.Api.IChargeApi.GetChargeTariff()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeTariff", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> CustomerApp.Services.Api.IChargeApi.GetChargeLocations()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocations", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>> CustomerApp.Services.Api.IChargeApi.GetChargeLocation(int id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocation", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> CustomerApp.Services.Api.IChargeApi.GetChargeLocationHistory(int numberOfLocations)
            {
                var arguments = new object[] {numberOfLocations};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocationHistory", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>> CustomerApp.Services.Api.IChargeApi.GetBookings()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookings", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>> CustomerApp.Services.Api.IChargeApi.GetBookingById(System.Guid id, string sessionId)
            {
                var arguments = new object[] {id, sessionId};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingById", new Type[] { typeof(System.Guid), typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Guid>> CustomerApp.Services.Api.IChargeApi.CreateBooking(global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("CreateBooking", new Type[] { typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Guid>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IChargeApi.UpdateBooking(System.Guid id, global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {id, booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateBooking", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IChargeApi.DeleteBooking(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteBooking", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>> CustomerApp.Services.Api.IChargeApi.GetBookingsHistory(int pageNumber, int numberPerPage)
            {
                var arguments = new object[] {pageNumber, numberPerPage};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingsHistory", new Type[] { typeof(int), typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> CustomerApp.Services.Api.IChargeApi.StopChargeSession(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("StopChargeSession", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }





        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::CustomerAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude=true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class CustomerAppServicesApiIChargeApi
            : CustomerApp.Services.Api.IChargeApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public CustomerAppServicesApiIChargeApi(System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>> GetChargerAvailability(System.Guid locationId, global::CustomerApp.Enums.Charge.ConnectorType connectorType, System.DateOnly date)
            {
                var arguments = new object[] {locationId, connectorType, date};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargerAvailability", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Enums.Charge.ConnectorType), typeof(System.DateOnly) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>> GetChargeTariff()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeTariff", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> GetChargeLocations()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocations", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>> GetChargeLocation(int id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocation", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> GetChargeLocationHistory(int numberOfLocations)
            {
                var arguments = new object[] {numberOfLocations};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocationHistory", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>> GetBookings()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookings", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>> GetBookingById(System.Guid id, string sessionId)
            {
                var arguments = new object[] {id, sessionId};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingById", new Type[] { typeof(System.Guid), typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Guid>> CreateBooking(global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("CreateBooking", new Type[] { typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Guid>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> UpdateBooking(System.Guid id, global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {id, booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateBooking", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> DeleteBooking(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteBooking", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>> GetBookingsHistory(int pageNumber, int numberPerPage)
            {
                var arguments = new object[] {pageNumber, numberPerPage};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingsHistory", new Type[] { typeof(int), typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>>)func(Client, arguments);
            }

            /// <inheritdoc />
            public Task<ApiResponse<System.Net.Http.HttpResponseMessage>> StopChargeSession(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("StopChargeSession", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }

            // Explicit method implementations from IChargeApi
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>> global::CustomerApp.Services.Api.IChargeApi.GetChargerAvailability(System.Guid locationId, global::CustomerApp.Enums.Charge.ConnectorType connectorType, System.DateOnly date)
            {
                var arguments = new object[] {locationId, connectorType, date};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargerAvailability", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Enums.Charge.ConnectorType), typeof(System.DateOnly) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeAvailability>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>> global::CustomerApp.Services.Api.IChargeApi.GetChargeTariff()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeTariff", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeTariff>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> global::CustomerApp.Services.Api.IChargeApi.GetChargeLocations()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocations", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>> global::CustomerApp.Services.Api.IChargeApi.GetChargeLocation(int id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocation", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>> global::CustomerApp.Services.Api.IChargeApi.GetChargeLocationHistory(int numberOfLocations)
            {
                var arguments = new object[] {numberOfLocations};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetChargeLocationHistory", new Type[] { typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeLocation[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>> global::CustomerApp.Services.Api.IChargeApi.GetBookings()
            {
                var arguments = new object[] {};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookings", Array.Empty<Type>());
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking[]>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>> global::CustomerApp.Services.Api.IChargeApi.GetBookingById(System.Guid id, string sessionId)
            {
                var arguments = new object[] {id, sessionId};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingById", new Type[] { typeof(System.Guid), typeof(string) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeBooking>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Guid>> global::CustomerApp.Services.Api.IChargeApi.CreateBooking(global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("CreateBooking", new Type[] { typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Guid>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IChargeApi.UpdateBooking(System.Guid id, global::CustomerApp.Models.Requests.ChargeBookingPayload booking)
            {
                var arguments = new object[] {id, booking};
                var func = requestBuilder.BuildRestResultFuncForMethod("UpdateBooking", new Type[] { typeof(System.Guid), typeof(global::CustomerApp.Models.Requests.ChargeBookingPayload) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IChargeApi.DeleteBooking(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("DeleteBooking", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
            Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>> global::CustomerApp.Services.Api.IChargeApi.GetBookingsHistory(int pageNumber, int numberPerPage)
            {
                var arguments = new object[] {pageNumber, numberPerPage};
                var func = requestBuilder.BuildRestResultFuncForMethod("GetBookingsHistory", new Type[] { typeof(int), typeof(int) });
                return (Task<ApiResponse<global::CustomerApp.Models.Charge.ChargeHistoryBooking[]>>)func(Client, arguments);
            }
            Task<ApiResponse<System.Net.Http.HttpResponseMessage>> global::CustomerApp.Services.Api.IChargeApi.StopChargeSession(System.Guid id)
            {
                var arguments = new object[] {id};
                var func = requestBuilder.BuildRestResultFuncForMethod("StopChargeSession", new Type[] { typeof(System.Guid) });
                return (Task<ApiResponse<System.Net.Http.HttpResponseMessage>>)func(Client, arguments);
            }
        }
    }
}

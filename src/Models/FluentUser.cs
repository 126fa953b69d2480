/*
 * Extends the fluent entity wrapper for users with password actions, which call the users client
 * synchronously with the wrapped entity's id and return the wrapper.
 */
using Dortenex.M.Sdk.Clients;
using Dortenex.M.Sdk.Contracts.Base;
using Dortenex.M.Sdk.Models.Base;
using Dortenex.M.Sdk.Utilities;
using Dortenex.M.Sdk.Fluent.Common;

namespace Dortenex.M.Sdk.Fluent.Models
{
    public class FluentUser : FluentEntity
    {
        private readonly IUsersClient _usersClient;

        public FluentUser(IEntity entity, IEntitiesClient entitiesClient, IUsersClient usersClient) : base (entity, entitiesClient, null)
        {
            SdkGuard.NotNull(nameof(usersClient), usersClient);

            _usersClient = usersClient;
        }

        public FluentEntity ResetPassword()
        {
            // With no id there is no user to address, so the call is skipped without error and the
            // wrapper is returned as it is.
            if (!Object.Id.HasValue)
            {
                return this;
            }

            // Blocks until the client call completes, and any exception from that call is thrown
            // here.
            AsyncUtil.RunSync(() => _usersClient.ResetPasswordAsync(Object.Id.Value));
            
            return this;
        }

        public FluentEntity SetPassword(string password)
        {
            if (!Object.Id.HasValue)
            {
                return this;
            }

            // The password goes to the client as given, with no checks made here.
            AsyncUtil.RunSync(() => _usersClient.SetPasswordAsync(Object.Id.Value, password));
            
            return this;
        }
    }
}

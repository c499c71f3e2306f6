using System.Security.Principal;

namespace GalvoNex.DotNetExtensions {
    /// <summary>
    /// Provides the infrastructure for working with the current user and  access authorization.
    /// </summary>
    public static class User {
        // -------------------------------------------------------
        //   HasAdminRights
        // -------------------------------------------------------

        private static bool m_HasAdminRightsQueried = false;
        private static bool m_HasAdminRights;

        /// <summary>
        /// Gets a value indicating whether this <see cref="User" /> has admin rights.
        /// </summary>
        public static bool HasAdminRights {
            get {
                // The result is cached for the life of the process. Under UAC a non-elevated
                // administrator gets false.
                if (!m_HasAdminRightsQueried) {
                    // get the current user
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(identity);

                    // check if we are administrator
                    m_HasAdminRights = principal.IsInRole(WindowsBuiltInRole.Administrator);

                    m_HasAdminRightsQueried = true;
                }
                return m_HasAdminRights;
            }
        }

        public static string? WindowsIdentityUserName {
            get {
                WindowsIdentity? identity = WindowsIdentity.GetCurrent();
                if (identity == null) return null;
                var userName = identity.Name;
                identity.Dispose();

                // Strip domain name, leaving only user name
                if (userName != null) {
                    userName = userName.Rest(userName.Pos("\\") + 1);
                }

                return userName;
            }
        }

        /// <summary>
        /// The WMI query returns the interactive console user with the domain kept. This can differ
        /// from the process identity, for example when running elevated as another account or as a
        /// service. The result is null when no user is reported.
        /// </summary>
        public static string? LoggedInUserName {
            get {
                string? s = null;
                using(var searcher = new System.Management.ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem")) {
                    var col = searcher.Get();
                    foreach (System.Management.ManagementObject one in col) {
                        s = (string)one["UserName"];
                        break;
                    }

                }
                return s;
            }
        }

    }
}

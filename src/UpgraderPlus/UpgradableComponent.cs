using System;

namespace UpgraderPlus
{
    /// <summary>
    /// Base for an upgradable component. It holds the new and current version strings, and each
    /// subclass supplies its own prep, upgrade and restore steps.
    /// </summary>
    public abstract class Upgradable
    {
        // Member Attributes
        protected String newVersion;
        protected String currVersion;

        public abstract void UpgradePrep();
        public abstract void RestorePrep();

        /// <summary>
        /// Concrete component implements this to perform actual upgrade task
        /// </summary>
        public abstract void Upgrade();

        /// <summary>
        /// Concrete component implements this to perform actual downgrade task
        /// </summary>
        public abstract void Restore();
        
        // Member Methods
        public String GetNewVersion()
        {
            return newVersion;
        }
        
        public String GetCurrVersion()
        {
            return currVersion;
        }

        /// <summary>
        /// The setters store any string as given, null included, without checking.
        /// </summary>
        public void SetNewVersion(String version)
        {
            newVersion = version;
        }

        public void SetCurrVersion(String version)
        {
            currVersion = version;
        }

        // Constructor declared so that derived classes can access base class constructor
        protected Upgradable()
        {
        }
    }
}

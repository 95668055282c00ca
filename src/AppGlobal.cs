/*
 * Keeps one process-wide instance, created when the type is initialized, which owns the program's
 * model configuration and organization data configuration.
 */
namespace torbetra.Common
{
    /// <summary>
    /// Settings of the running program.
    /// </summary>
    public class AppGlobal
    {
        private static AppGlobal instance = new AppGlobal();

        public static AppGlobal Instance
        {
            get { return instance; }
        }

        public ModelConfig Config { get; private set; }

        public OrganizationDataConfig OrganizationConfig { get; private set; }

        /// <summary>
        /// Private, so the static field holds the only instance; both configurations are built once
        /// here and have private setters, so callers cannot replace them.
        /// </summary>
        private AppGlobal()
        {
            Config = new ModelConfig();
            OrganizationConfig = new OrganizationDataConfig();
        }
    }
}

/*
 * Tree node base that holds the command view model for a discovery entry.
 */
namespace PelroLia.Discovery
{
    class DiscoveryNodeBase : Forms.DataTreeNodeBase
    {
        public DiscoveryCommandsViewModel Commands { get; }

        public DiscoveryNodeBase(DiscoveryCommandsViewModel commands)
        {
            Commands = commands;
        }
    }
}

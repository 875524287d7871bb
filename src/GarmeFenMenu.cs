/*
 * Pairs a numeric id with a localized label for each entry of the plugin's chooser menu. The list
 * getter builds new items, reading labels from the resources, on every access.
 */
using System.Collections.Generic;
using Resto.Front.Api.ObvoVel.Resources;

namespace Resto.Front.Api.ObvoVel
{
    internal class GarmeFenMenu
    {
        public int Id { get; }
        public string Name { get; }

        public GarmeFenMenu(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// These ids are matched by the switch in ObvoVel.AddButtonToPluginsMenu, so a change here
        /// needs the same change there.
        /// </summary>
        public static List<GarmeFenMenu> PluginScreenMenu =>
            new List<GarmeFenMenu>
            {
                new GarmeFenMenu(10001, Language.PrintSimpleReport),
                new GarmeFenMenu(10002, Language.PrintFullReport),
                new GarmeFenMenu(10003, Language.SyncDateTime),
                new GarmeFenMenu(10004, Language.Reconciliation),
            };
    }
}

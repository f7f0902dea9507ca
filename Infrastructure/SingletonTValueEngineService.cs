using System.Collections.ObjectModel;
using EllaLinSoftware.TValue6Engine;
using TValueApp.Infrastructure.Controls;

namespace TValueApp.Infrastructure
{
    /// <summary>
    /// The key under which a window's container holds its engine service. Every receiver casts it
    /// to SingletonTValueEngineService.
    /// </summary>
    public interface ISingletonTValueEngineService
    {
    }

    /// <summary>
    /// One per window (each window's bootstrapper makes its own): the engine's workspace, the
    /// window's parent document and what the window keeps between dialogs.
    /// </summary>
    public class SingletonTValueEngineService : ISingletonTValueEngineService
    {
        // Typed object and made on first use, so that loading and constructing the service names
        // no WPF type (the tests run its licence path under Mono, which has no WPF).
        private object windowMenuItems;

        /// <summary>
        /// Asks the workspace for the window's parent document. Without a licence the engine refuses
        /// it ([E 220]); that exception goes on unchanged to the bootstrapper, which then shows the
        /// register dialog.
        /// </summary>
        public SingletonTValueEngineService()
        {
            MyWorkspace = Workspace.SingletonInstance;
            MyParentDocument = MyWorkspace.CreateTValueDocument(true, true, 1L);
            OptionsDialogTop = -1;
            OptionsDialogLeft = -1;
        }

        public Workspace MyWorkspace { get; private set; }

        /// <summary>
        /// The document the window shows; replaced when a new or another file is loaded.
        /// </summary>
        public TValueDocument MyParentDocument { get; set; }

        /// <summary>
        /// The items of the Window menu, one per open window, rebuilt by ShellVM.
        /// </summary>
        public ObservableCollection<WindowMenuItem> WindowMenuItems
        {
            get
            {
                if (windowMenuItems == null)
                {
                    windowMenuItems = new ObservableCollection<WindowMenuItem>();
                }
                return (ObservableCollection<WindowMenuItem>)windowMenuItems;
            }
        }

        /// <summary>
        /// Where the options dialog was last closed; -1 (both) until it has been.
        /// </summary>
        public double OptionsDialogTop { get; set; }

        public double OptionsDialogLeft { get; set; }
    }
}

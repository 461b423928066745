/*
 * An ICommand that runs a supplied action and asks a supplied predicate whether it may run. After
 * InitializeStyle it also keeps a named resource in a given dictionary pointing at one of two
 * application-level resources, chosen by that predicate. Callers must call NotifyCanExecute
 * whenever the predicate's inputs change, because that is the only call that raises
 * CanExecuteChanged and refreshes the resource.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    class JalrotraCommand : ICommand
    {
        Action execute;
        Func<bool> canExecute;
        ResourceDictionary resources;
        string dynamicResource, resourceEnabled, resourceDisabled;

        public event EventHandler CanExecuteChanged;

        public JalrotraCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public void InitializeStyle(ResourceDictionary resources, string dynamicResource, string resourceEnabled, string resourceDisabled)
        {
            this.resources = resources;
            this.dynamicResource = dynamicResource;
            this.resourceEnabled = resourceEnabled;
            this.resourceDisabled = resourceDisabled;
            // Applies the style right away, so the resource matches the current predicate before
            // any NotifyCanExecute call.
            refreshResource();
        }

        public bool CanExecute(object parameter)
        {
            return canExecute();
        }

        public void NotifyCanExecute()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
            refreshResource();
        }

        public void Execute(object parameter)
        {
            execute();
        }

        private void refreshResource()
        {
            // Until InitializeStyle has run, resources is null and a refresh skips the style
            // update.
            if (resources != null)
            {
                // For example, if the predicate returns false, the dynamic key receives the
                // application resource named by resourceDisabled.
                if(CanExecute(null))
                    resources[dynamicResource] = Application.Current.Resources[resourceEnabled];
                else
                    resources[dynamicResource] = Application.Current.Resources[resourceDisabled];
            }
        }
    }
}

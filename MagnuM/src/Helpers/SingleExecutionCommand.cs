/*
 * An ICommand that runs an async delegate and drops any Execute call made while an earlier run is
 * still awaiting. The two factories wrap either a parameterless or a parameter-taking delegate
 * into one internal shape.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MagnuM.Helpers
{
    public class SingleExecutionCommand : ICommand
    {
        private Func<object, Task> _func;
        /// <summary>
        /// Set before awaiting and cleared in finally, so a faulted run does not block later runs.
        /// </summary>
        private bool _isExecuting;

        private SingleExecutionCommand()
        {
        }

        public static SingleExecutionCommand FromAsyncFunc(Func<Task> func)
        {
            // The command parameter is ignored.
            return new SingleExecutionCommand
            {
                _func = obj => func()
            };
        }

        public static SingleExecutionCommand FromAsyncFunc(Func<object, Task> func)
        {
            var command = new SingleExecutionCommand();
            command._func = obj => func(obj);

            return command;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised, so bound controls stay enabled while
        /// a run is in progress.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        
        /// <summary>
        /// async void: an exception from _func escapes to the synchronization context once the flag
        /// is reset.
        /// </summary>
        public async void Execute(object parameter)
        {
            // Repeated taps during a run are discarded, not queued.
            if (_isExecuting)
            {
                return;
            }
            _isExecuting = true;

            try
            {
                await _func(parameter);
            }
            finally
            {
                _isExecuting = false;
            }
        }
    }
}

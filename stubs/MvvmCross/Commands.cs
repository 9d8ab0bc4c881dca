// Stand-in for MvvmCross: commands.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action execute;

        public MvxCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();

        public void Execute() => execute();
    }

    public class MvxCommand<T> : IMvxCommand<T>
    {
        private readonly Action<T> execute;

        public MvxCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);

        public void Execute() => execute(default);

        public void Execute(T parameter) => execute(parameter);
    }

    public class MvxAsyncCommand : IMvxAsyncCommand
    {
        private readonly Func<Task> execute;

        public MvxAsyncCommand(Func<Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Stays true even while a run is in progress, unlike MvvmCross, whose async command by
        /// default cannot start again until its current run ends.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => ExecuteAsync(parameter);

        public void Execute() => ExecuteAsync();

        public Task ExecuteAsync(object parameter = null) => execute();
    }
}

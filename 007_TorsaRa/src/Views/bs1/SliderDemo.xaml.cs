/*
 * A demo control that wires three custom sliders to console logging. SetupCommands gives each
 * slider four RelayCommand instances, for drag start, drag, drag end and point click. Each command
 * is bound to a handler together with that slider's display name. The handlers only write to the
 * console, and RelayCommand is the minimal ICommand that carries these lambdas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.bs1{
    public partial class SliderDemo : UserControl
    {
        public SliderDemo()
        {
            InitializeComponent();
            SetupCommands();
        }
        
        private void SetupCommands()
        {
            // 为每个滑条设置命令
            RoundedSlider.DragStartedCommand = new RelayCommand(
                (object p) => DragStarted("圆角滑条"));
                
            RoundedSlider.DragCommand = new RelayCommand(
                (object p) => Drag("圆角滑条", p));
                
            // The command parameter is ignored. SliderValue is read when the command runs, so the
            // log shows the value at the end of the drag.
            RoundedSlider.DragCompletedCommand = new RelayCommand(
                (object p) => DragCompleted("圆角滑条", RoundedSlider.SliderValue));
                
            RoundedSlider.PointClickCommand = new RelayCommand(
                (object p) => PointClicked("圆角滑条", p));
                
            SquareSlider.DragStartedCommand = new RelayCommand(
                (object p) => DragStarted("方形滑条"));
                
            SquareSlider.DragCommand = new RelayCommand(
                (object p) => Drag("方形滑条", p));
                
            SquareSlider.DragCompletedCommand = new RelayCommand(
                (object p) => DragCompleted("方形滑条", SquareSlider.SliderValue));
                
            SquareSlider.PointClickCommand = new RelayCommand(
                (object p) => PointClicked("方形滑条", p));
                
            EllipticalSlider.DragStartedCommand = new RelayCommand(
                (object p) => DragStarted("椭圆形滑条"));
                
            EllipticalSlider.DragCommand = new RelayCommand(
                (object p) => Drag("椭圆形滑条", p));
                
            EllipticalSlider.DragCompletedCommand = new RelayCommand(
                (object p) => DragCompleted("椭圆形滑条", EllipticalSlider.SliderValue));
                
            EllipticalSlider.PointClickCommand = new RelayCommand(
                (object p) => PointClicked("椭圆形滑条", p));
        }
        
        // 示例命令处理器
        private void DragStarted(string sliderName)
        {
            Console.WriteLine($"{sliderName}开始拖动");
        }
        
        private void Drag(string sliderName, object parameter)
        {
            // Only DragDeltaEventArgs parameters are logged. Any other parameter type is ignored
            // without output.
            if (parameter is System.Windows.Controls.Primitives.DragDeltaEventArgs e)
            {
                Console.WriteLine($"{sliderName}正在拖动，deltaX: {e.HorizontalChange}");
            }
        }
        
        private void DragCompleted(string sliderName, double value)
        {
            Console.WriteLine($"{sliderName}拖动完成，当前值: {value}");
        }
        
        private void PointClicked(string sliderName, object parameter)
        {
            // The index is zero-based, so index 0 is logged as point 1.
            if (parameter is int pointIndex)
            {
                Console.WriteLine($"{sliderName}点击了第{pointIndex + 1}个点");
            }
        }
    }

    // 简单的命令类
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A null execute action is rejected at construction instead of failing on first use.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        
        /// <summary>
        /// With no predicate, the command can always execute.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        
        public void Execute(object parameter) => _execute(parameter);
        
        /// <summary>
        /// Forwarded to CommandManager.RequerySuggested, so WPF asks CanExecute again when it
        /// raises that event, for example after input or focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}

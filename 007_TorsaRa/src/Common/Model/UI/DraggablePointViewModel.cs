/*
 * Drags a small point around a WPF Canvas with the left mouse button and publishes its position
 * through X and Y. The constructor builds MouseMoveCommand, whose handler reads the pointer
 * position relative to the canvas and turns it into a top-left position for a 10×10 box. Each axis
 * is written only if the box stays inside the canvas, and X and Y raise change notifications
 * through BindableBase. The nested PointModel holds integer coordinates with the same notifying
 * pattern.
 */
using TorsaRa.Common.Command;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Common.Model.UI
{
    public class DraggablePointViewModel :BindableBase
    {
        #region Model
        /// <summary>
        /// Integer coordinate holder; each setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public class PointModel : BindableBase
        {
            private int x;
            private int y;
            private int revX;
            private int revY;

            public int X
            {
                get { return x; }
                set
                {
                    if (x != value)
                    {
                        this.SetProperty(ref this.x, value, nameof(X));
                    }
                }
            }

            public int Y
            {
                get { return y; }
                set
                {
                    if (y != value)
                    {
                        this.SetProperty(ref this.y, value, nameof(Y));
                    }
                }
            }

            public int RevX
            {
                get { return revX; }
                set
                {
                    if (revX != value)
                    {
                        this.SetProperty(ref this.revX, value, nameof(RevX));
                    }
                }
            }

            public int RevY
            {
                get { return revY; }
                set
                {
                    if (revY != value)
                    {
                        this.SetProperty(ref this.revY, value, nameof(RevY));
                    }
                }
            }

        }
        #endregion


        private double y;
        public double Y
        {
            get { return y; }
            set
            {
                if (y != value)
                {
                    // SetProperty fills in the property name from the caller, so this notifies for
                    // Y.
                    this.SetProperty(ref this.y, value);
                }
            }
        }
        private double _x;
        public double X
        {
            get { return _x; }
            set
            {
                if (_x != value)
                {
                    this.SetProperty(ref this._x, value);
                }
            }
        }
        public DraggablePointViewModel()
        {
            MouseMoveCommand = new RelayCommand(OnMouseMove, null);
        }
        private void OnMouseMove(object parameter)
        {
            // The parameter must be exactly a Tuple of MouseEventArgs and Canvas; null or any
            // other type is silently ignored.
            var args = parameter as Tuple<MouseEventArgs, Canvas>;
            if (args == null)
                return;

            var eventArgs = args.Item1;
            var canvas = args.Item2;

            // Plain hovering with the button up never moves the point.
            if (eventArgs.LeftButton != MouseButtonState.Pressed)
                return;

            if (canvas == null)
                return;

            // 获取鼠标位置并更新按钮位置
            Point mousePosition = eventArgs.GetPosition(canvas);

            // 确保按钮在Canvas边界内移动
            double newX = mousePosition.X - 5; // 5 是按钮的宽度的一半
            double newY = mousePosition.Y - 5; // 5 是按钮的高度的一半

            // 限制按钮位置在Canvas边界内
            if (newX >= 0 && newX + 10 <= canvas.ActualWidth)
                X = newX;

            // Axes are checked independently, so the point can still slide along one edge. For
            // example, a pointer at (50, 20) on a 100×30 canvas gives 45 and 15, both fit, so X=45
            // and Y=15; a pointer at (3, 20) gives newX -2, so X keeps its old value.
            if (newY >= 0 && newY + 10 <= canvas.ActualHeight)
                Y = newY;

          
        }
        /// <summary>
        /// Backing field for the command, hidden from the debugger's variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Input.ICommand mouseMoveCommand;

        public System.Windows.Input.ICommand MouseMoveCommand
        {
            get => mouseMoveCommand;
            set
            {
                // Reassigning the same command instance raises no notification.
                if (Equals(mouseMoveCommand, value))
                    return;
                this.mouseMoveCommand = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(MouseMoveCommand)));
            }
        }
    }

}

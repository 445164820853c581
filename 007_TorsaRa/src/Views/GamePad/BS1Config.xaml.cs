/*
 * Runs a device settings page in which a row of radio buttons forms a pool of colors, kept in step
 * with the static BS1ConfigViewModel.TwinkleColorList, while other controls pass user actions to
 * view model commands. The field selectedColorBox is the shared state: the hue slider recolors it,
 * deletion removes it, and it is the one box whose Visibility binding to AddColorButtonVisibility
 * is cleared so it stays shown. Each change to the pool ends in RefreshTwinkleList, which rebuilds
 * the static list from the boxes in panel order and calls TriggerConfig.
 */
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels;
using TorsaRa.ViewModels.bs1;
using LibCommon.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TorsaRa.Assets.Localization.Language;
using MaterialDesignThemes.Wpf;
using System.Windows.Media.Animation;
using AdvertiseBanner = TorsaRa.Common.Controls.AdvertiseBanner;
using TorsaRa.Common.Services;

namespace TorsaRa.Views.GamePad
{
    /// <summary>
    /// BS1Config.xaml 的交互逻辑
    /// </summary>
    public partial class BS1Config : UserControl
    {
        /// <summary>
        /// The box whose color the hue slider edits; it is set by the constructor, by
        /// AddNewColorBoxAndRefresh and by ColorBox_Checked, and DeleteColorBtn_Click removes it
        /// from the panel.
        /// </summary>
        private System.Windows.Controls.RadioButton selectedColorBox;
        public BS1Config()
        {
            InitializeComponent();

            // Brings the static list up to date before it is read below; with no instance the call
            // is skipped and the list is used as it stands.
            BS1ConfigViewModel.inst?.SyncUpColorList();
            // 处理颜色池
            List<System.Drawing.Color> existingColor = BS1ConfigViewModel.TwinkleColorList;
            // An empty pool gets one box with a fixed default color, so selectedColorBox is
            // non-null before IsChecked is set; otherwise each stored color gets a box in list
            // order and the last one ends up selected.
            if (existingColor.Count < 1)
                selectedColorBox = AddNewColorBox(new Color() { R = 255, G = 144, B = 112, A = 255 });
            else
            {
                foreach (var color in existingColor)
                    selectedColorBox = AddNewColorBox(BS1ConfigViewModel.To(color));
            }
            // Checking raises ColorBox_Checked, which returns at once because this box is already
            // selectedColorBox, so the next three calls do by hand what that handler would
            // otherwise do.
            selectedColorBox.IsChecked = true;
            SetSliderBackgroundBySelectedBox();
            SetNewColorBoxVisibilityBinding();
            CheckColorCntAndSetDeleteVisibility();

            // Every help control gets its localized text, for the BS1, BS2 and BS2Pro sets alike.
            OverclockingHelpBS1.SetHelpInstruction(StrResources.radiator_overclock_desc);
            OverclockingHelpBS2.SetHelpInstruction(StrResources.MaxFanSpeed_BS2_Help);
            OverclockingHelpBS2Pro.SetHelpInstruction(StrResources.MaxFanSpeed_BS2Pro_Help);

            SmartStartStopModeHelpBS2.SetHelpInstruction(StrResources.Intelligent_start_stop_help);
            SmartStartStopModeHelpBS2Pro.SetHelpInstruction(StrResources.Intelligent_start_stop_help);
            GearPositionLedSwitchHelpBS2.SetHelpInstruction(StrResources.Gear_show_help);
            GearPositionLedSwitchHelpBS2Pro.SetHelpInstruction(StrResources.Gear_show_help);
            TurnOnHelpBS2.SetHelpInstruction(StrResources.power_on_start_help);
            TurnOnHelpBS2Pro.SetHelpInstruction(StrResources.power_on_start_help);

            AdvertiseBanner.UpdateCache();

            // The handlers are attached here because DataContext is read at load time; if it is
            // not a BS1ConfigViewModel nothing is wired, and each Loaded event attaches another
            // set.
            Loaded += (s, e) =>
            {
                if (DataContext is BS1ConfigViewModel viewModel)
                {
                    // Selectors 1 to 3 map to the mode 1 to 3 commands, passing the clicked
                    // point's index through unchanged.
                    SelectorBS2_1.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode1CommandWithDebounce(pointIndex);
                    };
                    SelectorBS2_2.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode2CommandWithDebounce(pointIndex);
                    };
                    SelectorBS2_3.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode3CommandWithDebounce(pointIndex);
                    };



                    // The BS2Pro set adds a fourth selector; its first three share the same mode
                    // commands as the BS2 set.
                    SelectorBS2Pro_1.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode1CommandWithDebounce(pointIndex);
                    };
                    SelectorBS2Pro_2.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode2CommandWithDebounce(pointIndex);
                    };
                    SelectorBS2Pro_3.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode3CommandWithDebounce(pointIndex);
                    };
                    SelectorBS2Pro_4.PointClicked += (sender, pointIndex) =>
                    {
                        viewModel.FanSpeedMode4CommandWithDebounce(pointIndex);
                    };



                }
            };
        }

        /// <summary>
        /// Steps the slider down by 1 and holds it at Minimum, e.g. Value 1 becomes 0 and Value 0
        /// stays 0; the command runs even when no step happened.
        /// </summary>
        private void LightScaleMinus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LightScaleSlider.Value <= LightScaleSlider.Minimum)
            {
                LightScaleSlider.Value = LightScaleSlider.Minimum;
            }
            else
            {
                LightScaleSlider.Value -= 1;
            }
            (DataContext as BS1ConfigViewModel)?.BrightnessDecreaseCommand.Execute(null);
        }

        /// <summary>
        /// Mirror of the minus handler: steps up by 1 and holds at Maximum, running the command
        /// either way.
        /// </summary>
        private void LightScaleAdd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (LightScaleSlider.Value >= LightScaleSlider.Maximum)
            {
                LightScaleSlider.Value = LightScaleSlider.Maximum;
            }
            else
            {
                LightScaleSlider.Value += 1;
            }
            (DataContext as BS1ConfigViewModel)?.BrightnessIncreaseCommand.Execute(null);
        }

        /// <summary>
        /// Sent once when the thumb is released, not for each move of the drag.
        /// </summary>
        private void LightScale_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            (DataContext as BS1ConfigViewModel)?.BrightnessDragCompletedCommand.Execute(null);
        }

        private void LightScale_Click(object sender, MouseButtonEventArgs e)
        {
            (DataContext as BS1ConfigViewModel)?.BrightnessClickCommand.Execute(null);
        }

        /// <summary>
        /// Adds a box with a fixed starting color, makes it the selected one and opens the color
        /// popup so its hue can be picked at once.
        /// </summary>
        private void AddColorButton_Click(object sender, RoutedEventArgs e)
        {
            AddNewColorBoxAndRefresh(new Color() { R = 0, G = 0, B = 255, A = 255 });
            ColorSelector.IsOpen = true;
        }

        /// <summary>
        /// Builds one box in the shared radio group, with its Visibility bound to
        /// AddColorButtonVisibility on the inherited DataContext; it only adds to the panel and
        /// updates the delete button, leaving selection, slider and the static list to callers.
        /// </summary>
        private System.Windows.Controls.RadioButton AddNewColorBox(Color c)
        {
            System.Windows.Controls.RadioButton newBox = new System.Windows.Controls.RadioButton()
            {
                GroupName = "SelectedColor",
                Style = System.Windows.Application.Current.FindResource("BS1ColorSelectRadioButtonStyle") as System.Windows.Style
            };
            newBox.Checked += ColorBox_Checked;
            newBox.Click += ColorBox_Click;
            newBox.Background = new SolidColorBrush(c);
            newBox.Cursor = Cursors.Hand;
            newBox.SetBinding(VisibilityProperty, new Binding("AddColorButtonVisibility"));
            ColorSelectedBox.Children.Add(newBox);
            CheckColorCntAndSetDeleteVisibility();
            return newBox;
        }

        /// <summary>
        /// Order matters: the box must become selectedColorBox before its color is read into the
        /// slider and before its binding is cleared, and the list is rebuilt last so it includes
        /// the new box.
        /// </summary>
        private void AddNewColorBoxAndRefresh(Color c)
        {
            selectedColorBox = AddNewColorBox(c);
            selectedColorBox.IsChecked = true;
            SetSliderBackgroundBySelectedBox();
            SetNewColorBoxVisibilityBinding();
            RefreshTwinkleList();
        }

        /// <summary>
        /// Removes the selected box, rebuilds the list without it, then checks the first remaining
        /// box, whose Checked handler makes it selectedColorBox and moves the slider; the button is
        /// hidden below two boxes, so one box always remains to index.
        /// </summary>
        private void DeleteColorBtn_Click(object sender, RoutedEventArgs e)
        {
            ColorSelectedBox.Children.Remove(selectedColorBox);    // 粗暴删除
            ColorSelector.IsOpen = false;
            RefreshTwinkleList();
            ((RadioButton)ColorSelectedBox.Children[0]).IsChecked = true;
            CheckColorCntAndSetDeleteVisibility();
        }

        /// <summary>
        /// Shows the delete button only with two or more boxes; the two tests cover every count, so
        /// exactly one applies.
        /// </summary>
        private void CheckColorCntAndSetDeleteVisibility()
        {
            if (ColorSelectedBox.Children.Count < 2)
                DeleteColorBtn.Visibility = Visibility.Hidden;
            if (ColorSelectedBox.Children.Count > 1)
                DeleteColorBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns early when the box is already selected, as happens when code sets IsChecked on a
        /// box it has just stored; otherwise the box becomes selected, loses its visibility binding
        /// and is forced visible.
        /// </summary>
        private void ColorBox_Checked(object sender, RoutedEventArgs e)
        {
            if (selectedColorBox == sender)
                return;

            selectedColorBox = (System.Windows.Controls.RadioButton)sender;
            SetNewColorBoxVisibilityBinding();
            ((System.Windows.Controls.RadioButton)sender).Visibility = Visibility.Visible;  // Binding并没有生效（生效了吗？），这里再手工设置一次;

            // Moving the slider raises ColorSelectorSlider_ValueChanged when the hue differs,
            // which repaints this box at full saturation and brightness and rebuilds the list.
            SetSliderBackgroundBySelectedBox();
        }

        /// <summary>
        /// Rebinds every box to AddColorButtonVisibility, then removes the binding from the
        /// selected one, so it keeps its last visibility while the others follow the view model.
        /// </summary>
        private void SetNewColorBoxVisibilityBinding()
        {
            for (int i = 0; i < ColorSelectedBox.Children.Count; ++i)
            {
                var box = (System.Windows.Controls.RadioButton)ColorSelectedBox.Children[i];
                box.SetBinding(VisibilityProperty, new Binding("AddColorButtonVisibility"));
            }
            BindingOperations.ClearBinding(selectedColorBox, VisibilityProperty);
        }

        /// <summary>
        /// Converts the box's brush color and uses its hue, in degrees from 0 to 360, as the slider
        /// value; every box holds a SolidColorBrush, so the cast holds.
        /// </summary>
        private void SetSliderBackgroundBySelectedBox()
        {
            Color selectedBackground = ((SolidColorBrush)selectedColorBox.Background).Color;
            ColorSelectorSlider.Value = BS1ConfigViewModel.To(selectedBackground).GetHue();
        }

        /// <summary>
        /// Opens the popup on every click, including a click on the already selected box, where
        /// Checked does not fire again.
        /// </summary>
        private void ColorBox_Click(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Controls.RadioButton)sender).Visibility = Visibility.Visible;
            ColorSelector.IsOpen = true;
        }

        /// <summary>
        /// Rebuilds the static list in panel order from each box's brush and then calls
        /// TriggerConfig.
        /// </summary>
        private void RefreshTwinkleList()
        {
            BS1ConfigViewModel.TwinkleColorList.Clear();
            for (int i = 0; i < ColorSelectedBox.Children.Count; ++i)
            {
                var box = (System.Windows.Controls.RadioButton)ColorSelectedBox.Children[i];
                Color c = ((SolidColorBrush)box.Background).Color;
                BS1ConfigViewModel.TwinkleColorList.Add(BS1ConfigViewModel.To(c));
            }
            BS1ConfigViewModel.TriggerConfig();
        }

        /// <summary>
        /// Turns the slider hue into a color at full saturation and brightness, stores it in
        /// SelectedColor, paints the selected box with it at full opacity and rebuilds the list, on
        /// every change of value.
        /// </summary>
        private void ColorSelectorSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BS1ConfigViewModel.SelectedColor = ConvertUtils.HsbToRgb(ColorSelectorSlider.Value, 1, 1);
            SolidColorBrush brush = new SolidColorBrush(new Color() { R = BS1ConfigViewModel.SelectedColor.R, G = BS1ConfigViewModel.SelectedColor.G, B = BS1ConfigViewModel.SelectedColor.B, A = 255 });
            selectedColorBox.Background = brush;
            RefreshTwinkleList();
        }

        #region 灯光Overflow事件
        /// <summary>
        /// While this item is selected the delete button stays hidden; on unselect the box count
        /// decides again.
        /// </summary>
        private void ComboBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            DeleteColorBtn.Visibility = Visibility.Hidden;
        }

        private void ComboBoxItem_Unselected(object sender, RoutedEventArgs e)
        {
            CheckColorCntAndSetDeleteVisibility();
        }
        #endregion

        /// <summary>
        /// Opens a fixed feedback web form in the browser.
        /// </summary>
        private void Upload_Temperature_Unread_OnClick(object sender, RoutedEventArgs e)
        {
            Link.OpenInBrowser("https://feedback.example/share/base/form/temperature-report");
        }

        /// <summary>
        /// Goes back to the connect view through the main window's navigation.
        /// </summary>
        private void Back_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindowViewModel.GetInstance().NavigateTo(PrismManager.BS1ConnectView);
        }

        /// <summary>
        /// Casts DataContext directly, so a BS1ConfigViewModel is expected to be set before the
        /// control loads.
        /// </summary>
        private void BS1Config_OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as BS1ConfigViewModel).Init();
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        // The curve points' thumbs: the view model finds the point from the thumb's DataContext.
        private void PointThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            (DataContext as BS1ConfigViewModel)?.DragPointCommand.Execute(e);
        }

        /// <summary>
        /// Sent once a curve point is released, after the DragPointCommand calls made for each
        /// move.
        /// </summary>
        private void PointThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            (DataContext as BS1ConfigViewModel)?.DragPointCompletedCommand.Execute(null);
        }

        // 小方块按下移动
        private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing on the slider starts the same handling as a thumb drag, so a click that
            // jumps the slider counts as a drag start.
            if (DataContext is BS1ConfigViewModel vm)
            {
                vm.HandleDragSpeedModeDragStarted(null);
            }
        }

        // 拖动滑动
        private void Slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (DataContext is BS1ConfigViewModel vm)
            {
                vm.HandleDragSpeedModeDragStarted(null);
            }
        }

        /// <summary>
        /// Ends the drag handling started by the press and drag-start handlers, on mouse release.
        /// </summary>
        private void Slider_MouseLeftButtonUp_ColorSelect(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is BS1ConfigViewModel vm)
            {
                vm.HandleDragDrigerComplate(null);
            }
        }
    }
}

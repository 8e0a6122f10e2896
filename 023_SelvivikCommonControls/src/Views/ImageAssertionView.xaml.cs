/*
 * A WPF control for picking a region of an image. The user drags a rectangle over the displayed
 * image, picOriginal. The matching pixel region is cut from the view model's image bytes and
 * stored, with its pixel rectangle, on the view model's NewRule. Choosing a rule in rulesList, or
 * choosing its result menu item, draws the stored crop or result image in picOriginal1 at the
 * rule's rectangle, scaled from pixels to display units, with an outline coloured by run status.
 * Add and edit clicks attach the canvas mouse handlers, and save and cancel detach them. Most
 * handlers cast DataSource to ImageRuleViewModel, which InitializeViewSource assigns.
 */
using Selvivik.CommonControls.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for ImageAssertionView.xaml
    /// </summary>
    public partial class ImageAssertionView : UserControl, Selvivik.Entities.IView
    {
        /// <summary>
        /// The drag's origin, which Canvas_MouseDown reads relative to picOriginal.
        /// Canvas_MouseMove spans the rectangle from here to the pointer.
        /// </summary>
        private System.Windows.Point startPoint;
        private System.Drawing.Point startPoint2;
        /// <summary>
        /// The shape being drawn, or the outline shown for a selected rule. Mouse down replaces it,
        /// mouse move resizes it, and mouse up reads its position and size to make the crop.
        /// </summary>
        private System.Windows.Shapes.Rectangle rect;
        /// <summary>
        /// The last crop rectangle in source-image pixels, not display units. It is copied to
        /// NewRule.SelectedRectangle.
        /// </summary>
        private Int32Rect Finalrect;
        /// <summary>
        /// A decoded copy of vm.ImageSource1 kept between crops. OriginalImageBytes records which
        /// byte array it came from, so the two are checked by reference before reuse.
        /// </summary>
        private System.Drawing.Bitmap OriginalImage;
        private byte[] OriginalImageBytes;
        private byte[] Selectedimage;
        public ImageAssertionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns DataContext only when it implements IViewModel, and null otherwise. The setter
        /// assigns DataContext with no check.
        /// </summary>
        public Selvivik.Entities.IViewModel DataSource
        {
            get { if (DataContext != null && DataContext is Selvivik.Entities.IViewModel) { return DataContext as Selvivik.Entities.IViewModel; } else return null; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Creates the view model, subscribes to its page event, and makes it the DataContext that
        /// the event handlers below cast back.
        /// </summary>
        public void InitializeViewSource()
        {
            ImageRuleViewModel vm = new ImageRuleViewModel();
            vm.SetCurrentPageOnPdf += vm_SetCurrentPageOnPdf;
            DataSource = vm;
        }

        /// <summary>
        /// When the view model raises this event, size changes of picOriginal start being mirrored
        /// onto the canvas. e.Data is read but takes no further part.
        /// </summary>
        private void vm_SetCurrentPageOnPdf(object sender, CommonEventArgs e)
        {
            try
            {
                if (e != null)
                {
                   var _Page = e.Data;
                }
                picOriginal.SizeChanged += ImgMain_SizeChanged;
                
            }
            catch (Exception ex)
            {
               
            }
        }
        /// <summary>
        /// Keeps the drawing canvas the same size as the displayed image, so canvas positions and
        /// image positions coincide.
        /// </summary>
        private void ImgMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (canvas != null)
                {
                    canvas.Height = e.NewSize.Height;
                    canvas.Width = e.NewSize.Width;
                }

            }
            catch (Exception ex)
            {

            }
        }
       

        /// <summary>
        /// Starts a new selection: it enables drawing, gives the view model a fresh rule, and
        /// removes outlines left on the canvas.
        /// </summary>
        private void btnAddRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SubscribeToCanvasEvents();
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                Model.Functional.ImageRuleModel rule = new Model.Functional.ImageRuleModel();
                // Random.Next(1, 999) excludes its upper bound, so names run from Rule_1 to
                // Rule_998 and two rules can get the same name.
                rule.Name = string.Format("Rule_{0}", new Random().Next(1, 999));
                vm.NewRule = rule;
                for (int i = 0; i < canvas.Children.Count; i++)
                {
                    if (canvas.Children[i] is System.Windows.Shapes.Rectangle)
                    {
                        canvas.Children.Remove(canvas.Children[i]);
                        if (i > 0)
                            i--;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Removes Rectangle shapes from the canvas by index. Children of other types stay where
        /// they are.
        /// </summary>
        private void Clear_Canvas_Rectangles()
        {
            for (int i = 0; i < canvas.Children.Count; i++)
            {
                if (canvas.Children[i] is System.Windows.Shapes.Rectangle)
                {
                    this.canvas.Children.Remove(canvas.Children[i]);
                    if (i > 0)
                        i--;
                }
            }
        }

        /// <summary>
        /// Shows the selected rule's stored crop over the reference image, with an outline whose
        /// colour reflects its last run.
        /// </summary>
        private void rulesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.rulesList.SelectedItem != null)
            {
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                try
                {
                    // The busy indicator is turned off in the finally block, so it is cleared even
                    // when loading throws.
                    vm.IsBusyModel.SetBusyIndicator(true, "Loading...");
                    Clear_Canvas_Rectangles();
                    picOriginal1.Source = null;
                    Model.Functional.ImageRuleModel rule = (Model.Functional.ImageRuleModel)rulesList.SelectedItem;
                    // A rule with no stored crop leaves picOriginal1 empty and the canvas without
                    // outlines.
                    if ((rule.SelectedImage != null) && (rule.SelectedImage.Count() > 0))
                    {
                        // The stored crop is laid over the reference image at its saved position.
                        // Image_Width and Image_Height are bound to picOriginal1's size, so it is
                        // drawn at the crop's rectangle size, scaled to the displayed image.
                        picOriginal1.Source = convertbytetoSource(rule.SelectedImage);
                        // SelectedRectangle is in source pixels. Converting it here keeps both the
                        // overlay and the outline aligned with the image as it is currently
                        // displayed.
                        Rect shown = ToRenderRect(rule.SelectedRectangle);
                        vm.Image_Height = shown.Height;
                        vm.Image_Width = shown.Width;
                      
                        Canvas.SetLeft(picOriginal1, shown.X);
                        Canvas.SetTop(picOriginal1, shown.Y);
                        rect = new System.Windows.Shapes.Rectangle();

                        // Passed gives green, Failed and Error both give red, and any other status
                        // gives blue.
                        if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Passed))
                        {
                            rect.Stroke = System.Windows.Media.Brushes.Green;
                        }
                        else if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Failed))
                        {
                            rect.Stroke = System.Windows.Media.Brushes.Red;
                        }
                        else if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Error))
                        {
                            rect.Stroke = System.Windows.Media.Brushes.Red;
                        }
                        else
                        {
                            rect.Stroke = System.Windows.Media.Brushes.Blue;
                        }
                        rect.StrokeThickness = 2;

                        rect.Width = shown.Width;
                        rect.Height = shown.Height;
                        Canvas.SetLeft(rect, shown.X);
                        Canvas.SetTop(rect, shown.Y);
                        canvas.Children.Add(rect);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally { vm.IsBusyModel.SetBusyIndicator(false); }
            }
        }


        /// <summary>
        /// Maps a rectangle from source-image pixels to picOriginal's display units. For example, a
        /// 2000-pixel-wide image shown 500 units wide gives scaleX 0.25, so pixel X 400 with width
        /// 800 becomes X 100 with width 200. With no bitmap source, the pixel values are returned
        /// unchanged.
        /// </summary>
        private Rect ToRenderRect(Int32Rect pixelRect)
        {
            BitmapSource bitmapSource = picOriginal.Source as BitmapSource;
            if (bitmapSource == null)
                return new Rect(pixelRect.X, pixelRect.Y, pixelRect.Width, pixelRect.Height);
            double scaleX = picOriginal.ActualWidth / bitmapSource.PixelWidth;
            double scaleY = picOriginal.ActualHeight / bitmapSource.PixelHeight;
            return new Rect(pixelRect.X * scaleX, pixelRect.Y * scaleY, pixelRect.Width * scaleX, pixelRect.Height * scaleY);
        }

        /// <summary>
        /// Detaching first means repeated add or edit clicks leave one copy of each handler rather
        /// than stacking duplicates. Removing a handler that is not attached has no effect.
        /// </summary>
        private void SubscribeToCanvasEvents()
        {
            UnSubscribeToCanvasEvents();
            canvas.MouseDown += Canvas_MouseDown;
            canvas.MouseUp += Canvas_MouseUp;
            canvas.MouseMove += Canvas_MouseMove;
        }

        private void UnSubscribeToCanvasEvents()
        {
            canvas.MouseDown -= Canvas_MouseDown;
            canvas.MouseUp -= Canvas_MouseUp;
            canvas.MouseMove -= Canvas_MouseMove;
        }

        /// <summary>
        /// Acts only while the left button is held and a shape exists. Min and Max make the width
        /// and height non-negative whichever way the user drags. For example, a start of (100,80)
        /// and a pointer at (60,120) give x 60, y 80, w 40, h 40.
        /// </summary>
        private void Canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed || rect == null)
                    return;

                var pos = e.GetPosition(canvas);

                var x = Math.Min(pos.X, startPoint.X);
                var y = Math.Min(pos.Y, startPoint.Y);

                var w = Math.Max(pos.X, startPoint.X) - x;
                var h = Math.Max(pos.Y, startPoint.Y) - y;

                rect.Width = w;
                rect.Height = h;

                Canvas.SetLeft(rect, x);
                Canvas.SetTop(rect, y);
            }

            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Begins a new shape at the press point. Its Width and Height stay at WPF's default of NaN
        /// until the first mouse move sets them.
        /// </summary>
        private void Canvas_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(picOriginal);

                rect = new System.Windows.Shapes.Rectangle
                {

                    Stroke = System.Windows.Media.Brushes.LightBlue,
                    StrokeThickness = 2
                };

                Canvas.SetLeft(rect, startPoint.X);
                Canvas.SetTop(rect, startPoint.Y);
                canvas.Children.Add(rect);
            }
            catch (Exception ex)
            {
                
            }
        }

        private BitmapSource GetBitmapSource(System.Drawing.Bitmap _image)
        {
            System.Drawing.Bitmap bitmap = _image;

            IntPtr ptr = bitmap.GetHbitmap(); //obtain the Hbitmap

            BitmapSource bitmapSource =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                     ptr,
                     IntPtr.Zero,
                     Int32Rect.Empty,
                     BitmapSizeOptions.FromEmptyOptions());

            return bitmapSource;
        }
        /// <summary>
        /// Decodes the bytes with GDI+ and copies the result into a new Bitmap, which is what the
        /// crop in Canvas_MouseUp draws from.
        /// </summary>
        public System.Drawing.Bitmap byteArrayToImage(byte[] byteArrayIn)
        {
            MemoryStream ms = new MemoryStream(byteArrayIn);
            System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(returnImage);
            return bitmap;
        }

        /// <summary>
        /// Turns the drawn shape into a crop of the source image. The crop is stored on NewRule as
        /// image bytes together with its pixel rectangle.
        /// </summary>
        private void Canvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A press and release with no movement leaves the size as NaN, so nothing is
                // cropped or stored.
                if (double.IsNaN(rect.Width) || double.IsNaN(rect.Height))
                    return;

                 var rect1 = new Rect
                {


                    X = Canvas.GetLeft(rect),
                    Y = Canvas.GetTop(rect),
                    Width = rect.Width,
                    Height = rect.Height
                };

                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                BitmapSource bitmapSource = (picOriginal.Source) as BitmapSource;

                // Converts display units to source pixels, the inverse of ToRenderRect. For
                // example, 2000 pixels shown at 500 units gives a ratio of 4, so a displayed X of
                // 25 with width 50 becomes pixel X 100 with width 200. The int casts drop any
                // fraction.
                double renderToActualWidthRatio = bitmapSource.PixelWidth / picOriginal.ActualWidth;
                double renderToActualHeightRatio = bitmapSource.PixelHeight / picOriginal.ActualHeight;

                Int32Rect graphRect = new Int32Rect
                {
                    X = (int)(rect1.X * renderToActualWidthRatio),
                    Y = (int)(rect1.Y * renderToActualHeightRatio),
                    Width = (int)(rect1.Width * renderToActualWidthRatio),
                    Height = (int)(rect1.Height * renderToActualHeightRatio)
                };
                Finalrect = graphRect;

                // The target bitmap has exactly the crop's size. A width or height that truncates
                // to 0 makes this constructor throw, and the catch below logs it.
                Bitmap image2 = new Bitmap(graphRect.Width, graphRect.Height);
                using (var graphics = System.Drawing.Graphics.FromImage(image2))
                {
                    var selectedBounds = new System.Drawing.Rectangle(graphRect.X, graphRect.Y, graphRect.Width, graphRect.Height);
                    var destinationBounds = new System.Drawing.Rectangle(0, 0, graphRect.Width, graphRect.Height);

                    // The source bitmap is decoded from vm.ImageSource1 and reused for later
                    // cuts until vm.ImageSource1 changes.
                    if (OriginalImage == null || !ReferenceEquals(OriginalImageBytes, vm.ImageSource1))
                    {
                        OriginalImage = byteArrayToImage(vm.ImageSource1);
                        OriginalImageBytes = vm.ImageSource1;
                    }
                    // Copies the selected pixel region of the source into the new bitmap at (0,0),
                    // without scaling, because both bounds are the same size in pixel units.
                    graphics.DrawImage(OriginalImage, destinationBounds, selectedBounds, GraphicsUnit.Pixel);
                }
                System.Drawing.Image image1 = image2;

                // The bytes and the pixel rectangle saved here are what rulesList_SelectionChanged
                // later reads back and scales for display.
                vm.NewRule.SelectedImage = ImageToByte(image1);
                vm.NewRule.SelectedRectangle= Finalrect;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Serialises a GDI+ image to a byte array through ImageConverter.
        /// </summary>
        public static byte[] ImageToByte(System.Drawing.Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Passes the step to the view model. If no DataSource has been set, the step is ignored.
        /// </summary>
        public void SetCurrentStep(Selvivik.Entities.ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                vm.CurrentStep_Mapping = currentStep;
            }
        }

        /// <summary>
        /// Works like selecting a rule, but shows the rule's ResultImage. The rule is taken from
        /// the clicked menu item's CommandParameter rather than from the list.
        /// </summary>
        private void ResultButton_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                vm.IsBusyModel.SetBusyIndicator(true, "Loading...");
                Clear_Canvas_Rectangles();
                picOriginal1.Source = null;
                Model.Functional.ImageRuleModel rule =(Model.Functional.ImageRuleModel)(sender as Telerik.Windows.Controls.RadMenuItem).CommandParameter;
                if ((rule.ResultImage != null) && (rule.ResultImage.Count() > 0))
                {
                    picOriginal1.Source = convertbytetoSource(rule.ResultImage);
                    Rect shown = ToRenderRect(rule.SelectedRectangle);
                    vm.Image_Height = shown.Height;
                    vm.Image_Width = shown.Width;
                    Canvas.SetLeft(picOriginal1, shown.X);
                    Canvas.SetTop(picOriginal1, shown.Y);
                    rect = new System.Windows.Shapes.Rectangle();
                    if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Passed))
                    {
                        rect.Stroke = System.Windows.Media.Brushes.Green;
                    }
                    else if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Failed))
                    {
                        rect.Stroke = System.Windows.Media.Brushes.Red;
                    }
                    else if (rule.RunStatus.Equals(Selvivik.ArchitectedInterfaces.RunStatus.Error))
                    {
                        rect.Stroke = System.Windows.Media.Brushes.Red;
                    }
                    else
                    {
                        rect.Stroke = System.Windows.Media.Brushes.Blue;
                    }
                    rect.StrokeThickness = 2;

                    rect.Width = shown.Width;
                    rect.Height = shown.Height;
                    Canvas.SetLeft(rect, shown.X);
                    Canvas.SetTop(rect, shown.Y);
                    canvas.Children.Add(rect);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally {
                // The view model is fetched again because the one declared in the try block is out
                // of scope here. This keeps the busy indicator cleared on every path.
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                vm.IsBusyModel.SetBusyIndicator(false);

            }
        }

        /// <summary>
        /// Saves through the view model's command with an empty parameter, then clears the
        /// outlines. Detaching in the finally block stops drawing even if saving throws.
        /// </summary>
        private void Save_Rule_click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                vm.SaveRuleCommand.Execute("");
                for (int i = 0; i < canvas.Children.Count; i++)
                {
                    if (canvas.Children[i] is System.Windows.Shapes.Rectangle)
                    {
                        this.canvas.Children.Remove(canvas.Children[i]);
                        if (i > 0)
                            i--;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally {
                UnSubscribeToCanvasEvents();
            }
            
        }

        /// <summary>
        /// Builds a WPF image from encoded bytes. The stream is handed to the BitmapImage and is
        /// never disposed here.
        /// </summary>
        public BitmapImage convertbytetoSource(byte[] bytes)
        {
            var image = new BitmapImage();
            var mem = new MemoryStream(bytes);
            mem.Position = 0;
            image.BeginInit();
            image.StreamSource = mem;
            image.EndInit();

            return image;
        }

        /// <summary>
        /// Handles a release on the surrounding area. When the new rule has no crop and a 0-by-0
        /// rectangle, which is Int32Rect's default, the unused outlines are removed.
        /// </summary>
        private void Canvas_MouseUp_Grid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
            if ((vm.NewRule.SelectedImage == null) || (vm.NewRule.SelectedImage.Count() == 0))
            {
                Int32Rect r = vm.NewRule.SelectedRectangle;
                if (r.Width == 0)
                {
                    if (vm.NewRule.SelectedRectangle.Height == 0)
                    {
                        Clear_Canvas_Rectangles();
                    }
                }
            }
        }

        /// <summary>
        /// Enables drawing, then asks the view model to edit the rule carried by the clicked menu
        /// item.
        /// </summary>
        private void EditItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            try
            {
                SubscribeToCanvasEvents();
                Telerik.Windows.Controls.RadMenuItem el = (Telerik.Windows.Controls.RadMenuItem)sender;
                ImageRuleViewModel vm = (DataSource as ImageRuleViewModel);
                vm.EditRuleCommand.Execute(el.CommandParameter);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
               
            }
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Abandons drawing: removes the outlines and detaches the mouse handlers. NewRule keeps
        /// whatever crop was already stored.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Clear_Canvas_Rectangles();
            UnSubscribeToCanvasEvents();
        }

    }
}

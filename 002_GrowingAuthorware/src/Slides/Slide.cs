/*
 * A WPF control for one slide: a SlidePart is placed inside a MultiTouchCanvas, and that canvas is
 * both the control's only visual child and the holder of the ink strokes. The constructor connects
 * the part's move, resize, rotate and mask-layer events, and the canvas's stroke changes, to
 * handlers that turn each change into command objects queued on GrowingCommandFactory. Insert,
 * resource, group and arrow-key edits feed the same queue. A selection change caches each selected
 * element's position in args, which key release and later moves read and update.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Growing.Authorware.Commands;
using Growing.Authorware.Elements;
using Growing.Authorware.Models;
using System.Windows.Ink;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Growing.Authorware.Helpers;
using Growing.Authorware.Core;
using Growing.AuthorwareCore.Helpers;
using System.Windows.Input;
using Growing.Authorware.Controls;

namespace Growing.Authorware.Slides
{
    /// <summary>
    /// Derives from Control but overrides VisualChildrenCount and GetVisualChild, so the canvas
    /// built in the constructor is the visual child WPF renders.
    /// </summary>
    public class Slide : Control
    {
        #region 依赖属性
        /// <summary>
        /// Set by the constructor. Its Children hold the slide's elements and its SelectionService
        /// holds the current selection that the handlers below read.
        /// </summary>
        public static readonly DependencyProperty PartProperty =
          DependencyProperty.Register("Part", typeof(SlidePart), typeof(Slide),
          new PropertyMetadata(null));

        public static readonly DependencyProperty IndexProperty =
         DependencyProperty.Register("Index", typeof(int), typeof(Slide),
         new PropertyMetadata(0));
        
        /// <summary>
        /// The default metadata holds one BrushModel created when the property is registered, so
        /// every Slide that never sets BackgroundBrush returns that same instance.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty =
          DependencyProperty.Register("BackgroundBrush", typeof(BrushModel), typeof(Slide),
          new PropertyMetadata(new BrushModel()));

        public static readonly DependencyProperty SelectedResourceProperty =
         DependencyProperty.Register("SelectedResource", typeof(ResourceModel), typeof(Slide),
         new PropertyMetadata(null));
        #endregion
        #region 依赖属性公开
        public SlidePart Part
        {
            get { return (SlidePart)GetValue(PartProperty); }
            set { this.SetValue(PartProperty, value); }
        }
        /// <summary>
        /// A plain field, not a dependency property. It is fixed by the constructor chain.
        /// </summary>
        public Guid ID => id;
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
        public BrushModel BackgroundBrush
        {
            get { return (BrushModel)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }
        /// <summary>
        /// A plain CLR property with no change notification for replacing the collection.
        /// InsertResource and DeleteResource add and remove the non-picture resources here.
        /// </summary>
        public ObservableCollection<ResourceModel> ResourceList { get => resourceList; set => resourceList = value; }
        public ResourceModel SelectedResource
        {
            get { return (ResourceModel)GetValue(SelectedResourceProperty); }
            set { SetValue(SelectedResourceProperty, value); }
        }
        /// <summary>
        /// Reads and writes go straight to the canvas's live collection. The setter keeps the
        /// existing StrokeCollection instance and replaces its contents, so the StrokesChanged
        /// subscription from the constructor stays attached. Both Clear and Add raise that event.
        /// </summary>
        public StrokeCollection Strokes
        {
            get => PART_InkCanvas.Strokes;
            set
            {
                PART_InkCanvas.Strokes.Clear();
                PART_InkCanvas.Strokes.Add(value);
            }
        }

        #region 课件首页封面
        public string SlideCoverPath
        {
            get { return (string)GetValue(SlideCoverPathProperty); }
            set { SetValue(SlideCoverPathProperty, value); }
        }
        /// <summary>
        /// The change callback reloads the cover whenever the path changes. Setting the same value
        /// again does not run it, because WPF calls the callback only on an actual change.
        /// </summary>
        public static readonly DependencyProperty SlideCoverPathProperty =
          DependencyProperty.Register("SlideCoverPath", typeof(string), typeof(Slide),
          new PropertyMetadata(string.Empty, SlideCoverPathPropertyChangedCallback));

        private static void SlideCoverPathPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for Slide, so d is the slide whose path changed.
            if (d is Slide slide)
            {
                slide.UpdateSlideCover();
            }
        }

        public ImageSource SlideCoverImage
        {
            get { return (ImageSource)GetValue(SlideCoverImageProperty); }
            set { SetValue(SlideCoverImageProperty, value); }
        }
        /// <summary>
        /// Filled by UpdateSlideCover. It keeps its previous value when the file is missing or
        /// loading throws.
        /// </summary>
        public static readonly DependencyProperty SlideCoverImageProperty =
          DependencyProperty.Register("SlideCoverImage", typeof(ImageSource), typeof(Slide),
          new PropertyMetadata(null));
        #endregion
        #endregion
        #region 事件
        public delegate void SelectElementChangedHandler(object sender, IEnumerable<Element> el);
        /// <summary>
        /// Raised after Part reports a selection change, once the position cache in args has been
        /// rebuilt. el is passed on from Part unchanged.
        /// </summary>
        public event SelectElementChangedHandler SelectElementChanged;

        public void OnSelectElementChanged(object sender, IEnumerable<Element> el)
        {
            // Reading the delegate into a local and invoking it with ?. checks and calls the same
            // value, even if a handler is removed in between.
            var handler = this.SelectElementChanged;
            handler?.Invoke(sender, el);
        }
        public delegate void PlayImageResourceHandler(object sender, Element el);
        /// <summary>
        /// Relays Part's PlayImageResource. The sender is whatever Part passed, not this slide.
        /// </summary>
        public event PlayImageResourceHandler PlayImageResource;

        public void OnPlayImageResource(object sender, Element el)
        {
            var handler = this.PlayImageResource;
            handler?.Invoke(sender, el);
        }
        #endregion
        /// <summary>
        /// Given a new Guid in the main constructor, then overwritten by Slide(Guid).
        /// </summary>
        private Guid id;
        #region 私有
        /// <summary>
        /// Root visual of the slide. It holds Part as a child and the ink strokes drawn over it.
        /// </summary>
        MultiTouchCanvas PART_InkCanvas = new MultiTouchCanvas();
        /// <summary>
        /// Bounding box handed to ReCalculateSize for inserted images. Images are fit into 90% of
        /// it, which is 270 by 270 for this default.
        /// </summary>
        internal Size maxSize = new Size(300, 300);
        /// <summary>
        /// Position cache for the current selection. It is rebuilt on each selection change with
        /// every element's Left/Top as OldValue, gets NewValue on arrow-key release, and has
        /// OldValue moved forward after each move.
        /// </summary>
        List<ChangedArgsModel> args = new List<ChangedArgsModel>();
        /// <summary>
        /// Backs the visual-child overrides. Constructing it with this makes the slide the visual
        /// parent of whatever is added.
        /// </summary>
        VisualCollection visualChildren;
        ObservableCollection<ResourceModel> resourceList = new ObservableCollection<ResourceModel>();
        #endregion
        /// <summary>
        /// Main constructor, reached by the other two through Slide(Guid). It subscribes to Part's
        /// events before Part enters the canvas. The canvas starts with no editing mode, so ink
        /// input stays off until SetInkMode is called.
        /// </summary>
        public Slide(SlidePart part)
        {
            Loaded += Slide_Loaded;
            id = Guid.NewGuid();
            Part = part;
            Part.SelectElementChanged += Part_SelectElementChanged;
            Part.PlayImageResource += Part_PlayImageResource;
            Part.ElementMoved += Part_ElementMoved;
            Part.ElementSizeChanged += Part_ElementSizeChanged;
            Part.ElementRotated += Part_ElementRotated;
            Part.ElementMaskLayerChanged += Part_ElementMaskLayerChanged;
            // Clipping starts off, so content may draw outside the canvas. SetClipToBounds toggles
            // it.
            PART_InkCanvas.ClipToBounds = false;
            PART_InkCanvas.Strokes.StrokesChanged += Strokes_StrokesChanged;
            // Part lives inside the same canvas that collects the strokes, so ink is drawn over
            // the elements.
            PART_InkCanvas.Children.Add(Part);
            // A transparent rather than null background makes the whole canvas area hit-testable
            // for pointer input.
            PART_InkCanvas.Background = Brushes.Transparent;
            PART_InkCanvas.EditingMode = InkCanvasEditingMode.None;
            // A 10 by 10 pen, used until SetInkStyle or SetStrokeSize replaces it.
            PART_InkCanvas.DefaultDrawingAttributes.Width = 10;
            PART_InkCanvas.DefaultDrawingAttributes.Height = 10;
            visualChildren = new VisualCollection(this);
            visualChildren.Add(PART_InkCanvas);
        }

        /// <summary>
        /// Uses a new empty SlidePart and replaces the generated ID with guid.
        /// </summary>
        public Slide(Guid guid) : this(new SlidePart())
        {
            id = guid;
        }

        /// <summary>
        /// A new part and a new Guid. The Guid made in the main constructor is replaced by this
        /// second one.
        /// </summary>
        public Slide() : this(Guid.NewGuid())
        {

        }

        /// <summary>
        /// Every Loaded event forces 1280 by 720 on both the slide and its part. The insert methods
        /// centre new elements using Part.Width and Part.Height, which are set here.
        /// </summary>
        private void Slide_Loaded(object sender, RoutedEventArgs e)
        {
            Width = 1280;
            Height = 720;
            Part.Width = Width;
            Part.Height = Height;
        }

        /// <summary>
        /// Reads the selection from SelectionService rather than from el. Focus is requested for
        /// each selected element in turn, and one cache entry is recorded per element.
        /// </summary>
        private void Part_SelectElementChanged(object sender, IEnumerable<Element> el)
        {
            var added = Part.SelectionService.CurrentSelection.OfType<Element>();
            // The cache is rebuilt from scratch, so an element that leaves the selection drops out
            // of the next arrow-key move.
            args.Clear();
            foreach (var item in added)
            {
                item.Focus();
                // OldValue is the element's Canvas.Left/Top at selection time. Canvas.GetLeft
                // returns NaN for an element whose Left was never set.
                ChangedArgsModel changedArgsModel = new ChangedArgsModel
                {
                    ChangedElement = item,
                    OldValue = new Point(Canvas.GetLeft(item), Canvas.GetTop(item))
                };
                args.Add(changedArgsModel);
            }
            OnSelectElementChanged(sender, el);
        }

        private void Part_PlayImageResource(object sender, Element el)
        {
            OnPlayImageResource(sender, el);
        }

        /// <summary>
        /// Turns each moved element into two commands, one for Left and one for Top, and queues the
        /// whole batch in one Enqueue call. Example: an element moved from (100,50) to (110,50)
        /// yields a left change 100→110 and a top change 50→50.
        /// </summary>
        private void Part_ElementMoved(object sender, List<ChangedArgsModel> args)
        {
            List<IGrowingCommand> commands = new List<IGrowingCommand>();

            foreach (var item in args)
            {
                Point OldValue = (Point)item.OldValue;
                Point NewValue = (Point)item.NewValue;
                var leftCommand = new ElementLeftChangedCommand(item.ChangedElement, OldValue.X, NewValue.X);
                commands.Add(leftCommand);
                var topCommand = new ElementTopChangedCommand(item.ChangedElement, OldValue.Y, NewValue.Y);
                commands.Add(topCommand);
                // The parameter args shadows the field, so this.args reaches the cache. The cached
                // start moves to the new position, so the next arrow-key release measures from
                // here and does not re-apply the same distance.
                foreach (var cached in this.args.Where(a => a.ChangedElement == item.ChangedElement))
                {
                    cached.OldValue = NewValue;
                }
            }
            GrowingCommandFactory.Enqueue(commands);
        }

        /// <summary>
        /// One ElementRotatedCommand per changed element, built from Part's old and new values as
        /// given, without casting, and queued as one list.
        /// </summary>
        private void Part_ElementRotated(object sender, List<ChangedArgsModel> args)
        {
            List<ElementRotatedCommand> commands = new List<ElementRotatedCommand>();
            foreach (var item in args)
            {
                var command = new ElementRotatedCommand(item.ChangedElement, item.OldValue, item.NewValue);
                commands.Add(command);
            }
            GrowingCommandFactory.Enqueue(commands);
        }

        /// <summary>
        /// Same pattern as rotation: one ElementSizeChangedCommand per element, queued together.
        /// </summary>
        private void Part_ElementSizeChanged(object sender, List<ChangedArgsModel> args)
        {
            List<ElementSizeChangedCommand> commands = new List<ElementSizeChangedCommand>();
            foreach (var item in args)
            {
                var command = new ElementSizeChangedCommand(item.ChangedElement, item.OldValue, item.NewValue);
                commands.Add(command);
            }
            GrowingCommandFactory.Enqueue(commands);
        }

        /// <summary>
        /// A command is queued only while the canvas's IsChanged flag is set, so stroke changes
        /// made while it is false, such as through ClearStroke or the Strokes setter, produce no
        /// command.
        /// </summary>
        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            if (PART_InkCanvas.IsChanged)
            {
                // New collections are built from Added and Removed, so the command holds its own
                // lists rather than the event's.
                StrokeCollection addedStrokeCollection = new StrokeCollection(e.Added);
                StrokeCollection removedStrokeCollection = new StrokeCollection(e.Removed);
                // The command also records the editing mode and the canvas's EditingOperationCount
                // at the moment of the change.
                var command = new StrokesChangedCommand(this, addedStrokeCollection, removedStrokeCollection, PART_InkCanvas.EditingMode, PART_InkCanvas.EditingOperationCount);
                GrowingCommandFactory.Enqueue(command);
                // Cleared right after queueing, so one flagged change produces one command.
                PART_InkCanvas.IsChanged = false;
            }
        }

        /// <summary>
        /// Queue that every edit on this slide is sent to. The internal setter lets code in the
        /// same assembly swap it.
        /// </summary>
        CommandFactory growingCommandFactory = new CommandFactory();
        internal CommandFactory GrowingCommandFactory { get => growingCommandFactory; set => growingCommandFactory = value; }
        /// <summary>
        /// One ElementMaskLayerCommand per changed element, queued as one batch.
        /// </summary>
        private void Part_ElementMaskLayerChanged(object sender, List<ChangedArgsModel> args)
        {
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (var item in args)
            {
                var command = new ElementMaskLayerCommand(item.ChangedElement, item.OldValue, item.NewValue);
                commands.Add(command);
            }
            GrowingCommandFactory.Enqueue(commands);
        }

        #region 课件封面
        /// <summary>
        /// Decodes the file at SlideCoverPath into a thumbnail 240 pixels wide. Only
        /// DecodePixelWidth is set, so the height follows the image's aspect ratio. Any exception,
        /// including one from a file that is not an image, goes to e.Error() and leaves the
        /// previous cover in place.
        /// </summary>
        public void UpdateSlideCover()
        {
            try
            {
                if (File.Exists(SlideCoverPath))
                {
                    using (FileStream fs = new FileStream(SlideCoverPath, FileMode.Open))
                    {
                        BitmapImage bImage = new BitmapImage();
                        bImage.BeginInit();
                        bImage.DecodePixelWidth = 240;
                        // OnLoad makes EndInit read the whole stream, so the image keeps its
                        // pixels after the FileStream is closed.
                        bImage.CacheOption = BitmapCacheOption.OnLoad;
                        bImage.StreamSource = fs;
                        bImage.EndInit();
                        SlideCoverImage = bImage;
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                e.Error();
            }
        }
        #endregion

        /// <summary>
        /// Adds the image at localFilePath, scaled by ReCalculateSize into maxSize and centred in
        /// Part unless position is given. The ElementsChangedCommand is queued whether or not a
        /// path was given, with imageElement still null when localFilePath is empty.
        /// </summary>
        internal void InsertMaterial(string id, string materialId, string localFilePath, string serverFilePath, Point? position = null)
        {
            ImageElement imageElement = null;
            if (!string.IsNullOrEmpty(localFilePath))
            {
                var bitmapImage = ImageHelper.ConvertBitmapImageFromString(localFilePath);
                // Uses the bitmap's Width/Height in device-independent units, while InsertResource
                // uses PixelWidth/PixelHeight. The two differ for images whose DPI is not 96.
                var actualSize = ReCalculateSize(new Size(bitmapImage.Width, bitmapImage.Height), maxSize);
                if (!position.HasValue)
                {
                    // With Part at 1280×720 and an image fit to 270×180, the default position is
                    // ((1280−270)/2, (720−180)/2) = (505, 270).
                    position = new Point((Part.Width - actualSize.Width) / 2, (Part.Height - actualSize.Height) / 2);
                }
                imageElement = new ImageElement(id, materialId, localFilePath, serverFilePath, SourceTypes.System);
                imageElement.Width = actualSize.Width;
                imageElement.Height = actualSize.Height;
                // Negative coordinates are clamped to 0, so an image larger than the part still
                // starts at its top-left edge.
                Canvas.SetLeft(imageElement, Math.Max(0, position.Value.X));
                Canvas.SetTop(imageElement, Math.Max(0, position.Value.Y));
                // The child count before adding becomes the Z-index, which puts the image above
                // children numbered 0 to n−1.
                Panel.SetZIndex(imageElement, Part.Children.Count);
                Part.Children.Add(imageElement);
            }
            GrowingCommandFactory.Enqueue(new ElementsChangedCommand(this, imageElement));
        }

        /// <summary>
        /// Centres the shape unless a position is given. Unlike the image inserts, coordinates are
        /// not clamped, so a 1400-wide shape on a 1280-wide part gets Left = −60.
        /// </summary>
        internal void InsertShapeElement(Brush fill, Pen pen, ShapeTypes shapeType, Geometry data, Size size, Point? position = null)
        {
            if (!position.HasValue)
            {
                position = new Point((Part.Width - size.Width) / 2, (Part.Height - size.Height) / 2);
            }
            var shape = new ShapeElement(fill, pen);
            shape.DrawShape(data, size.Width, size.Height);
            Panel.SetZIndex(shape, Part.Children.Count);
            Part.Children.Add(shape);
            Canvas.SetLeft(shape, position.Value.X);
            Canvas.SetTop(shape, position.Value.Y);
            GrowingCommandFactory.Enqueue(new ElementsChangedCommand(this, shape));
        }

        /// <summary>
        /// Clears the selection, adds the text element on top and selects it, so afterwards it is
        /// the only selected element. The element is returned to the caller.
        /// </summary>
        internal RichTextElement InsertTextElement(Geometry data, Brush fill, Pen pen, Size size, Point? position = null)
        {
            if (!position.HasValue)
            {
                position = new Point((Part.Width - size.Width) / 2, (Part.Height - size.Height) / 2);
            }
            Part.SelectionService.ClearSelection();
            var textBox = new RichTextElement(fill, pen);
            // Every new text element starts at size 18 with a fixed font family.
            textBox.FontSize = 18;
            textBox.FontFamily = new FontFamily("微软雅黑");
            // When data is null, DrawShape is skipped.
            if (data != null)
            {
                textBox.DrawShape(data, size.Width, size.Height);
            }
            Canvas.SetLeft(textBox, position.Value.X);
            Canvas.SetTop(textBox, position.Value.Y);
            Panel.SetZIndex(textBox, Part.Children.Count);
            Part.Children.Add(textBox);
            Part.SelectionService.SelectItem(textBox);
            GrowingCommandFactory.Enqueue(new ElementsChangedCommand(this, textBox));
            return textBox;
        }

        /// <summary>
        /// A picture becomes an ImageElement, always centred, with a new Guid as ID. Any other type
        /// becomes a ResourceModel in ResourceList. Both branches queue a command, and GC.Collect
        /// runs after either one. An exception, for example from an unreadable image, goes to
        /// e.Error(), and nothing is queued for the failed step.
        /// </summary>
        internal void InsertResource(string localFilePath, ResourceTypes type, SourceTypes sourceType)
        {
            try
            {
                if (type == ResourceTypes.Picture)
                {
                    ImageElement imageElement = null;
                    if (!string.IsNullOrEmpty(localFilePath))
                    {
                        var bitmapImage = ImageHelper.ConvertBitmapImageFromString(localFilePath);
                        var actualSize = ReCalculateSize(new Size(bitmapImage.PixelWidth, bitmapImage.PixelHeight), maxSize);
                        var position = new Point((Part.Width - actualSize.Width) / 2, (Part.Height - actualSize.Height) / 2);
                        imageElement = new ImageElement(Guid.NewGuid().ToString(), localFilePath, string.Empty, sourceType);
                        imageElement.Width = actualSize.Width;
                        imageElement.Height = actualSize.Height;
                        Canvas.SetLeft(imageElement, Math.Max(0, position.X));
                        Canvas.SetTop(imageElement, Math.Max(0, position.Y));
                        Panel.SetZIndex(imageElement, Part.Children.Count);
                        Part.Children.Add(imageElement);
                    }
                    GrowingCommandFactory.Enqueue(new ElementsChangedCommand(this, imageElement));
                }
                else
                {
                    // Name is the file name without extension, so "media/clip.mp4" gives "clip".
                    // Url keeps the full path.
                    var model = new ResourceModel
                    {
                        Id = Guid.NewGuid().ToString(),
                        Name = Path.GetFileNameWithoutExtension(localFilePath),
                        SourceType = sourceType,
                        ResourceType = type,
                        Url = localFilePath
                    };
                    ResourceList.Add(model);
                    GrowingCommandFactory.Enqueue(new ResourcesChangedCommand(this, model));
                }
                GC.Collect();
            }
            catch (Exception e)
            {
                e.Error();
            }
        }

        /// <summary>
        /// Removes the model and queues a ResourcesChangedCommand with the model in the third
        /// argument, where InsertResource passes it in the second. The command is queued even when
        /// the model was not in the list, since Remove's result is not checked.
        /// </summary>
        internal void DeleteResource(ResourceModel model)
        {

            ResourceList.Remove(model);
            GrowingCommandFactory.Enqueue(new ResourcesChangedCommand(this, null, model));
        }

        /// <summary>
        /// Searches only the direct children of Part. Text elements moved into a GroupElement's
        /// content are not reached.
        /// </summary>
        public void StopRecordAudio()
        {
            var re = this.Part.Children.OfType<RichTextElement>();
            if (re.Count() > 0)
            {
                foreach (var item in re)
                {
                    item.StopAudio();
                }
            }
        }

        /// <summary>
        /// Takes the union of the items' transformed bounds in Part, places the group (new or
        /// reused) on that rectangle, then moves each item into the group's Content with its
        /// position made relative to the group. Example: a 100×50 item at (100,100) and a 100×60
        /// item at (300,200) give a 300×160 group at (100,100), with the items at (0,0) and
        /// (200,100).
        /// </summary>
        internal GroupElement Group(GroupElement groupItem, IEnumerable<Element> items)
        {
            var rect = GetBoundingRectangle(items, Part);
            if (groupItem == null)
            {
                groupItem = new GroupElement();
            }
            groupItem.Width = rect.Width;
            groupItem.Height = rect.Height;
            Canvas.SetLeft(groupItem, rect.Left);
            Canvas.SetTop(groupItem, rect.Top);
            Part.Children.Add(groupItem);
            foreach (var item in items)
            {
                Part.Children.Remove(item);
                // These two flags mark the item as part of this group. UnGroup resets both.
                item.ParentID = groupItem.ID;
                item.IsGroup = true;
                groupItem.Content.Children.Add(item);
                Canvas.SetLeft(item, Canvas.GetLeft(item) - rect.Left);
                Canvas.SetTop(item, Canvas.GetTop(item) - rect.Top);
                // Inside the group the Z-indices follow the order of items: 0, 1, 2, and so on.
                Panel.SetZIndex(item, groupItem.Content.Children.Count - 1);
            }
            // After the items have left Part, the group takes the current child count as its
            // Z-index and is then selected.
            Panel.SetZIndex(groupItem, Part.Children.Count);
            Part.SelectionService.SelectItem(groupItem);
            return groupItem;
        }

        /// <summary>
        /// Moves the children out of the group one at a time until Content is empty, returning them
        /// in that order. For each item it measures bounds while still grouped, removes it, merges
        /// the group's rotation, re-adds it to Part, forces layout and measures again, then sets
        /// Left/Top from the two measurements.
        /// </summary>
        internal IEnumerable<Element> UnGroup(GroupElement groupRoot)
        {
            var PART_ContentGroupCanvas = groupRoot.Content;
            List<Element> list = new List<Element>();
            // Index 0 is read each time because Remove shortens Children. The as-cast expects
            // every child to be an Element.
            while (PART_ContentGroupCanvas.Children.Count > 0)
            {
                var item = PART_ContentGroupCanvas.Children[0] as Element;
                var rectItem = GetBoundingRectangle(item, Part);
                // The item's visual offset inside the group content is added to its bounds before
                // it leaves the group.
                var offset = System.Windows.Media.VisualTreeHelper.GetOffset(item);
                rectItem.Offset(offset.X, offset.Y);
                PART_ContentGroupCanvas.Children.Remove(item);
                // A null group transform skips the rotation step.
                var rot = (RotateTransform)groupRoot.RenderTransform;
                if (rot != null)
                {
                    // An item without a RotateTransform, including one with another transform
                    // type, gets a new RotateTransform at the group's angle. One that has a
                    // RotateTransform adds the group's angle, so 15° inside a 30° group ends at
                    // 45°.
                    var tr = item.RenderTransform as RotateTransform;
                    if (tr == null)
                    {
                        tr = new RotateTransform(rot.Angle);
                        item.RenderTransform = tr;
                    }
                    else
                    {
                        tr.Angle += rot.Angle;
                    }
                }
                item.ParentID = string.Empty;
                item.IsGroup = false;
                Part.Children.Add(item);
                // Forces measure and arrange, so the second bounds reading reflects the item's new
                // parent.
                Part.UpdateLayout();
                var rect2Item = GetBoundingRectangle(item, Part);
                Canvas.SetLeft(item, rectItem.X - rect2Item.X);
                Canvas.SetTop(item, rectItem.Y - rect2Item.Y);
                // Each item goes on top in turn and joins the selection, so the ungrouped items
                // end up selected in place of the group.
                Panel.SetZIndex(item, Part.Children.Count - 1);
                Part.SelectionService.AddToSelection(item);
                list.Add(item);
            }
            Part.SelectionService.RemoveFromSelection(groupRoot);
            Part.Children.Remove(groupRoot);
            // Renumbers Part's children 0 to n−1, closing the gap the removed group leaves.
            UpdateZIndex();
            return list;
        }

        internal void ClearStroke()
        {
            // Raises StrokesChanged. A command results only if IsChanged is set at that moment.
            PART_InkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// Creates the target folder if missing, then writes only the strokes with
        /// StrokeCollection.Save, which uses Ink Serialized Format. FileMode.Create overwrites an
        /// existing file. On any exception it calls ex.Error() and returns false.
        /// </summary>
        public bool Save(string savePath)
        {
            try
            {
                var Dir = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                using (FileStream fs = new FileStream(savePath, FileMode.Create))
                {
                    PART_InkCanvas.Strokes.Save(fs);
                    fs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                ex.Error();
                return false;
            }
        }

        /// <summary>
        /// The last style given to SetInkStyle. SetStrokeSize uses it to map a size to width and
        /// height. It holds the enum's default value until the first call.
        /// </summary>
        InkStyles inkStyle;
        /// <summary>
        /// ReadOnly turns off manipulation and editing, clears Part's selection and makes Part
        /// read-only. Every other mode makes Part editable, and the switch then sets the canvas.
        /// Normal gives no ink and no manipulation, Ink draws, and Erase erases by point; the last
        /// two enable manipulation.
        /// </summary>
        internal void SetInkMode(PresentationMode mode)
        {
            if (mode == PresentationMode.ReadOnly)
            {
                PART_InkCanvas.IsManipulationEnabled = false;
                PART_InkCanvas.EditingMode = InkCanvasEditingMode.None;
                Part.ClearSelection();
                Part.IsReadOnly = true;
            }
            else
            {
                Part.IsReadOnly = false;
            }
            switch (mode)
            {
                case PresentationMode.Normal:
                    PART_InkCanvas.IsManipulationEnabled = false;
                    PART_InkCanvas.EditingMode = InkCanvasEditingMode.None;
                    break;
                case PresentationMode.Ink:
                    PART_InkCanvas.IsManipulationEnabled = true;
                    PART_InkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    break;
                case PresentationMode.Erase:
                    PART_InkCanvas.IsManipulationEnabled = true;
                    PART_InkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                    break;
                case PresentationMode.ReadOnly:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Pressure is ignored for every style, so strokes keep the set width. With size 12, pencil
        /// gives a 12×12 ellipse, brush an 8×12 rectangle (width is two thirds of size), and the
        /// third style a 12×12 highlighter ellipse. An unlisted style changes only IgnorePressure,
        /// yet is still stored in inkStyle.
        /// </summary>
        internal void SetInkStyle(InkStyles style, double size)
        {
            inkStyle = style;
            var d = this.PART_InkCanvas.DefaultDrawingAttributes;
            d.IgnorePressure = true;
            switch (style)
            {
                case InkStyles.PencilInk:
                    d.Width = size;
                    d.Height = size;
                    d.IsHighlighter = false;
                    d.StylusTip = StylusTip.Ellipse;
                    break;
                case InkStyles.BrushInk:
                    d.Width = size * 2 / 3;
                    d.Height = size;
                    d.IsHighlighter = false;
                    d.StylusTip = StylusTip.Rectangle;
                    break;
                case InkStyles.NiteWriterInk:
                    d.Width = size;
                    d.Height = size;
                    d.IsHighlighter = true;
                    d.StylusTip = StylusTip.Ellipse;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Changes the default attributes, so only strokes drawn afterwards take the colour.
        /// </summary>
        internal void SetStrokeColor(Color color)
        {
            this.PART_InkCanvas.DefaultDrawingAttributes.Color = color;
        }

        /// <summary>
        /// Reapplies the size in the shape of the stored inkStyle. For the brush, width is half the
        /// size, so 12 gives 6×12 here.
        /// </summary>
        internal void SetStrokeSize(double size)
        {
            switch (inkStyle)
            {
                case InkStyles.PencilInk:
                    PART_InkCanvas.DefaultDrawingAttributes.Width = size;
                    PART_InkCanvas.DefaultDrawingAttributes.Height = size;
                    break;
                case InkStyles.BrushInk:
                    PART_InkCanvas.DefaultDrawingAttributes.Width = size / 2;
                    PART_InkCanvas.DefaultDrawingAttributes.Height = size;
                    break;
                case InkStyles.NiteWriterInk:
                    PART_InkCanvas.DefaultDrawingAttributes.Width = size;
                    PART_InkCanvas.DefaultDrawingAttributes.Height = size;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets a round eraser of size by size. The two SetInkMode calls leave the canvas in
        /// point-erase mode, with Part editable, whatever mode was active before.
        /// </summary>
        internal void SetEraserSize(double size)
        {
            PART_InkCanvas.EraserShape = new EllipseStylusShape(size, size);
            SetInkMode(PresentationMode.Normal);
            SetInkMode(PresentationMode.Erase);
        }

        public void SetClipToBounds(bool clipToBounds)
        {
            PART_InkCanvas.ClipToBounds = clipToBounds;
        }

        /// <summary>
        /// Sorts Part's children by their current Z-index and renumbers them from 0 in that order.
        /// OrderBy is stable, so ties keep their order in Children. Example: 0, 3, 3, 7 become 0,
        /// 1, 2, 3.
        /// </summary>
        private void UpdateZIndex()
        {
            var items = Part.Children.Cast<Element>().OrderBy(item => Panel.GetZIndex(item)).Select(item => item).ToList();
            for (int i = 0; i < items.Count; i++)
            {
                Panel.SetZIndex(items[i], i);
            }
        }

        /// <summary>
        /// Bounds of one element in the coordinates of from, including its render transform. A
        /// 100×50 element rotated 90° gives a 50×100 box.
        /// </summary>
        private Rect GetBoundingRectangle(Element of, Canvas @from)
        {
            return of.TransformToVisual(@from).TransformBounds(new Rect(0.0, 0.0, of.ActualWidth, of.ActualHeight));
        }

        /// <summary>
        /// Union of the items' transformed bounds. Each min/max starts at the opposite extreme, so
        /// the first item sets them all.
        /// </summary>
        private Rect GetBoundingRectangle(IEnumerable<Element> items, Canvas from)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            foreach (var item in items)
            {
                var rect = item.TransformToVisual(from).TransformBounds(new Rect(0.0, 0.0, item.ActualWidth, item.ActualHeight));
                minX = Math.Min(rect.X, minX);
                minY = Math.Min(rect.Y, minY);
                maxX = Math.Max(rect.X + rect.Width, maxX);
                maxY = Math.Max(rect.Y + rect.Height, maxY);
            }
            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary>
        /// Fits size into 90% of containerSize, keeping the aspect ratio and only shrinking.
        /// Comparing ratios picks the limiting side. With the default 300×300, the box is 270×270:
        /// 600×400 has ratio 1.5 &gt; 1, so it becomes 270×180; 400×800 becomes 135×270; 200×100
        /// already fits and comes back unchanged.
        /// </summary>
        internal Size ReCalculateSize(Size size, Size containerSize)
        {
            var currentSaleRatio = 0.9;
            var currentWidth = containerSize.Width * currentSaleRatio;
            var currentHeight = containerSize.Height * currentSaleRatio;
            var currentRatio = currentWidth / currentHeight;
            var width = size.Width;
            var height = size.Height;
            var originalRatio = width / height;
            // A square image always takes the height branch.
            if (currentRatio > originalRatio || size.Width == size.Height)
            {
                if (size.Height > currentHeight)
                {
                    height = currentHeight;
                    width = size.Width * (currentHeight / size.Height);
                }
            }
            else
            {
                if (size.Width > currentWidth)
                {
                    width = currentWidth;
                    height = size.Height * (currentWidth / size.Width);
                }
            }
            return new Size(width, height);
        }
        /// <summary>
        /// Returns count + 1 cells tiling Part's actual size, one more cell than there are images.
        /// Fixed patterns are used up to 8 images: 0 gives the whole part; 1 two halves; 2 a left
        /// half plus two right quarters; 3 a 2×2 grid; 4–5 three columns by two rows; 6–8 a 3×3
        /// grid, filled row by row.
        /// </summary>
        private List<ResourceLayoutModel> CalculateLayout(List<ImageElement> images)
        {
            var count = images.Count();
            List<ResourceLayoutModel> list = new List<ResourceLayoutModel>();
            if (count == 0)
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth, Part.ActualHeight) });
            }
            else if (count == 1)
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 2, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight) });
            }
            else if (count == 2)
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 2, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 2, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
            }
            else if (count == 3)
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 2, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 2, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 2, Part.ActualHeight / 2) });
            }
            else if (count == 4 || count == 5)//横向并排3个 2行
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 3, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth * 2 / 3, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 3, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                if (count == 5)
                {
                    list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth * 2 / 3, OffsetY = Part.ActualHeight / 2, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 2) });
                }
            }
            else if (count == 6 || count == 7 || count == 8)
            {
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 3, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth * 2 / 3, OffsetY = 0, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = Part.ActualHeight / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 3, OffsetY = Part.ActualHeight / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth * 2 / 3, OffsetY = Part.ActualHeight / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                list.Add(new ResourceLayoutModel { OffsetX = 0, OffsetY = Part.ActualHeight * 2 / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                if (count >= 7)
                {
                    list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth / 3, OffsetY = Part.ActualHeight * 2 / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                }
                if (count >= 8)
                {
                    list.Add(new ResourceLayoutModel { OffsetX = Part.ActualWidth * 2 / 3, OffsetY = Part.ActualHeight * 2 / 3, ParentSize = new Size(Part.ActualWidth / 3, Part.ActualHeight / 3) });
                }
            }
            else if (count >= 9)
            {
                // From 9 images on, the grid is n×n with n = ceil(sqrt(count + 1)). For 9 images
                // that means 10 cells and n = 4, filled left to right then down, so cell 5 is row
                // 1, column 1.
                var item = Math.Ceiling(Math.Sqrt(count + 1));
                for (int i = 0; i < count + 1; i++)
                {
                    var row = Math.Floor(i / item); //行
                    var column = Math.Floor(i % item); //列
                    list.Add(new ResourceLayoutModel
                    {
                        OffsetX = Part.ActualWidth * column / item,
                        OffsetY = Part.ActualHeight * row / item,
                        ParentSize = new Size(Part.ActualWidth / item, Part.ActualHeight / item)
                    });
                }
            }
            return list;
        }


        protected override int VisualChildrenCount => visualChildren.Count;
        /// <summary>
        /// Only the entries in visualChildren are reported to WPF for rendering and hit testing.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        /// <summary>
        /// Each arrow-key press, auto-repeat included, moves every unlocked selected element by one
        /// unit. The step goes through the element's RenderTransform, so for a 90° RotateTransform
        /// centred at (0,0), Right (1,0) becomes (0,1) and the element moves down. No command is
        /// queued here; OnKeyUp records the move.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down)
            {
                int deltaX = 0, deltaY = 0;
                if (e.Key == Key.Left)
                {
                    deltaX = -1;
                }
                else if (e.Key == Key.Up)
                {
                    deltaY = -1;
                }
                else if (e.Key == Key.Right)
                {
                    deltaX = 1;
                }
                else if (e.Key == Key.Down)
                {
                    deltaY = 1;
                }
                var items = Part.SelectionService.CurrentSelection.OfType<Element>();
                foreach (var item in items)
                {
                    if (!item.IsLocked)
                    {
                        var pointVector = item.RenderTransform.Transform(new Point(deltaX, deltaY));
                        var newX = Canvas.GetLeft(item) + pointVector.X;
                        var newY = Canvas.GetTop(item) + pointVector.Y;
                        Canvas.SetLeft(item, newX);
                        Canvas.SetTop(item, newY);
                    }
                }
                // Marks the arrow key handled so it is not also used for focus navigation.
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// On release of an arrow key, each selected element's current position becomes its new
        /// value and the whole nudge is queued as one move command. The old values are refreshed
        /// after every queued move, so holding a key and letting go gives a single undo step
        /// that covers every step moved.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down)
            {
                foreach (var item in args)
                {
                    // NewValue is where the element sits now. OldValue is its position at the last
                    // selection change or the last recorded move.
                    item.NewValue = new Point(Canvas.GetLeft(item.ChangedElement), Canvas.GetTop(item.ChangedElement));
                }
                // Reuses the move handler, which queues Left and Top commands for every cached
                // element and advances their OldValue. For a locked element the old and new values
                // are equal.
                Part_ElementMoved(null, args);
                e.Handled = true;
            }
            base.OnKeyUp(e);
        }
    }
}

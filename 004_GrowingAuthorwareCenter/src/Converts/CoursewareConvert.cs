/*
 * Converts between the editor's in-memory presentation and the flat records the server stores, in
 * both directions. Outbound, each slide is walked in order and its background, resource strip and
 * canvas elements become page, group, text, shape, material and file records. Their paths come
 * from the finished uploads, falling back to server paths the objects already hold. Inbound, every
 * page is rebuilt as slide XML, deserialized, and then given its background, ink strokes, cover
 * and resource server paths from the downloaded files. In both directions a file is found by its
 * upload or download type plus the string id of the object that owns it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Xml.Linq;
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Elements;
using Growing.Authorware.Models;
using Growing.Authorware.Slides;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore.Helpers;
using SerializeHelper = Growing.Authorware.Helpers.SerializeHelper;

namespace Growing.AuthorwareCenter.Converts
{
    /// <summary>
    /// Maps the editor's Presentation to the server's CoursewareModel (GetCourseware, after the
    /// files are uploaded) and back (LoadCourseware, after they are downloaded).
    /// Background types: 0 image, 1 solid colour (Background holds "#AARRGGBB"), 2 scene image.
    /// Page files: a picture with a size is an image element on the page, anything else a
    /// resource of the page's resource strip. Elements of a group carry IsGroup 1 and GroupId.
    /// Loading goes through 002's SerializeHelper.DeserializeSlide in its raw-path (paste) form,
    /// so the elements are built exactly as an import builds them.
    /// </summary>
    public static class CoursewareConvert
    {
        /// <summary>
        /// These values are stored in BackgroundType of both the courseware and each page. Only
        /// BackgroundColor puts a colour string in Background; the other two put a file path there.
        /// </summary>
        public const int BackgroundImage = 0;
        public const int BackgroundColor = 1;
        public const int BackgroundScene = 2;

        #region Presentation -> CoursewareModel
        /// <summary>
        /// Meant to run after uploading. An upload that is missing or marked IsError gives a null
        /// path, which falls back to the object's existing ServerFilePath for resources, images and
        /// image backgrounds, but stays null for cover, ink and voice paths.
        /// </summary>
        public static CoursewareModel GetCourseware(Presentation document, List<FileUploadModel> files)
        {
            // A null list is treated as "nothing uploaded", so every lookup below returns null.
            files = files ?? new List<FileUploadModel>();
            // The document id string, and each slide id string below, are the keys FindServerPath
            // matches against the Id of upload records.
            string docId = document.ID.ToString();
            CoursewareModel model = new CoursewareModel
            {
                Id = docId,
                CoursewareName = document.Name,
                Summary = document.Summary,
                TeachPlan = document.Rtf,
                AdderId = Growing.AuthorwareCore.ConfigBase.UserId,
                ThemePath = FindServerPath(files, UploadTypes.课件封面, docId),
                PageList = new List<PageModel>()
            };
            int type;
            string background;
            // The courseware-level background uses the upload owned by the document id. With no
            // CommonBackground it becomes colour type with "#FFFFFFFF" (white).
            GetBackground(document.CommonBackground, FindServerPath(files, UploadTypes.课件背景, docId), out type, out background);
            model.BackgroundType = type;
            model.Background = background;

            // OrderNum starts at 1 and follows the order of document.Slides; LoadCourseware sorts
            // pages by it.
            int orderNum = 1;
            foreach (Slide slide in document.Slides)
            {
                string slideId = slide.ID.ToString();
                PageModel page = new PageModel
                {
                    Id = slideId,
                    CoursewareId = docId,
                    OrderNum = orderNum++,
                    // The editor shows the slide's part, not the slide control itself.
                    Width = slide.ActualWidth > 0 ? slide.ActualWidth : slide.Part.ActualWidth,
                    Height = slide.ActualHeight > 0 ? slide.ActualHeight : slide.Part.ActualHeight,
                    PaintPath = FindServerPath(files, UploadTypes.课件笔迹, slideId),
                    SlideCoverPath = FindServerPath(files, UploadTypes.页面封面, slideId),
                    GroupList = new List<PageGroupModel>(),
                    PageFileList = new List<PageFileModel>(),
                    MaterialList = new List<PageMaterialModel>(),
                    ShapeList = new List<PageShapeModel>(),
                    TextList = new List<PageTextModel>()
                };
                // A slide without its own brush inherits the common one. When both are null, the
                // page's background fields are left unset.
                BrushModel brush = slide.BackgroundBrush ?? document.CommonBackground;
                if (brush != null)
                {
                    page.BackgroundId = brush.Id;
                    // A slide that follows the common background has no upload of its own.
                    string uploaded = document.CommonBackground != null && brush.Id == document.CommonBackground.Id
                        ? FindServerPath(files, UploadTypes.课件背景, docId)
                        : FindServerPath(files, UploadTypes.课件背景, slideId);
                    // Reuses the type and background out variables declared for the
                    // courseware-level call.
                    GetBackground(brush, uploaded, out type, out background);
                    page.BackgroundType = type;
                    page.Background = background;
                }

                // Every strip resource becomes a page file with unit scale. Width and Height are
                // not set, which keeps IsPageImage from reading a strip picture back as a page
                // image on load.
                foreach (ResourceModel resource in slide.ResourceList)
                {
                    page.PageFileList.Add(new PageFileModel
                    {
                        FileId = resource.Id,
                        FileName = resource.Name,
                        FileType = ToFileType(resource.ResourceType),
                        FilePath = FindServerPath(files, UploadTypes.资源, resource.Id) ?? resource.ServerFilePath,
                        ScaleX = 1,
                        ScaleY = 1
                    });
                }

                // Only the part's top-level elements are walked; AddElement recurses into groups
                // itself, with a null group id at this level.
                foreach (Element element in slide.Part.Children.OfType<Element>())
                {
                    AddElement(page, element, null, files);
                }
                model.PageList.Add(page);
            }
            // Pages appear in PageList in slide order, matching their OrderNum.
            return model;
        }

        /// <summary>
        /// A null brush, or one typed SolidColorBrush, is stored as colour type using
        /// Color.ToString; opaque red, for example, gives "#FFFF0000". A solid-typed brush whose
        /// Brush is not a SolidColorBrush falls back to white. Every other brush is an image: scene
        /// type when IsScene, else image type. Its value is the uploaded path, or the brush's own
        /// ServerFilePath when there was no upload.
        /// </summary>
        private static void GetBackground(BrushModel brush, string uploadedPath, out int type, out string background)
        {
            if (brush == null || brush.BrushType == BrushTypes.SolidColorBrush)
            {
                SolidColorBrush solid = brush == null ? null : brush.Brush as SolidColorBrush;
                type = BackgroundColor;
                background = (solid != null ? solid.Color : Colors.White).ToString(CultureInfo.InvariantCulture);
                return;
            }
            type = brush.IsScene ? BackgroundScene : BackgroundImage;
            background = uploadedPath ?? brush.ServerFilePath;
        }

        /// <summary>
        /// Records a group before its members, and each member receives the group's ID as groupId.
        /// A group inside a group gets the outer group's id the same way. An element matching none
        /// of the four branches adds nothing to the page.
        /// </summary>
        private static void AddElement(PageModel page, Element element, string groupId, List<FileUploadModel> files)
        {
            if (element is GroupElement)
            {
                var group = new PageGroupModel { Id = element.ID };
                SetPlacement(group, element, groupId);
                page.GroupList.Add(group);
                foreach (Element child in (element as GroupElement).Content.Children.OfType<Element>())
                {
                    AddElement(page, child, element.ID, files);
                }
            }
            else if (element is RichTextElement)
            {
                // A text box keeps both its typography and an outline. PageTextModel can be passed
                // to SetOutline because it is a PageShapeModel.
                var text = element as RichTextElement;
                var model = new PageTextModel
                {
                    Id = text.ID,
                    FontColor = ColorText(text.Foreground),
                    FontFamily = text.FontFamily == null ? null : text.FontFamily.Source,
                    FontSize = text.FontSize,
                    IsBold = text.FontWeight == FontWeights.Bold ? 1 : 0,
                    IsItalic = text.FontStyle == FontStyles.Italic ? 1 : 0,
                    IsUnderLine = HasDecoration(text.TextDecorations, TextDecorationLocation.Underline) ? 1 : 0,
                    IsMiddleLine = HasDecoration(text.TextDecorations, TextDecorationLocation.Strikethrough) ? 1 : 0,
                    TextAlignment = (int)text.TextAlignment,
                    TextContent = text.Text,
                    VoicePath = FindServerPath(files, UploadTypes.文字语音, text.ID)
                };
                // The outline is written through the same path as a shape's, so BuildSlideXml can
                // rebuild text and shapes with one AddShapeXml.
                SetOutline(model, text.Data, text.Fill, text.Stroke, text.StrokeThickness);
                SetPlacement(model, element, groupId);
                page.TextList.Add(model);
            }
            else if (element is ShapeElement)
            {
                var shape = element as ShapeElement;
                var model = new PageShapeModel
                {
                    Id = shape.ID,
                    StrokeStyle = shape.StrokeDashArray == null ? string.Empty : shape.StrokeDashArray.ToString(CultureInfo.InvariantCulture)
                };
                SetOutline(model, shape.Data, shape.Fill, shape.Stroke, shape.StrokeThickness);
                SetPlacement(model, element, groupId);
                page.ShapeList.Add(model);
            }
            else if (element is ImageElement)
            {
                var image = element as ImageElement;
                // Material images go to MaterialList with their server material id and a name
                // without extension. Every other image becomes a Picture page file named with its
                // extension; on load, IsPageImage places it back on the canvas when its saved size
                // is positive.
                if (image.ElementType == ElementTypes.Material)
                {
                    var model = new PageMaterialModel
                    {
                        Id = image.ID,
                        MaterialId = image.ServerId,
                        MaterialName = Path.GetFileNameWithoutExtension(image.LocalFilePath ?? string.Empty),
                        MaterialPath = FindServerPath(files, UploadTypes.资源, image.ID) ?? image.ServerFilePath,
                        VoicePath = FindServerPath(files, UploadTypes.资源语音, image.ID)
                    };
                    SetPlacement(model, element, groupId);
                    page.MaterialList.Add(model);
                }
                else
                {
                    var model = new PageFileModel
                    {
                        FileId = image.ID,
                        FileName = Path.GetFileName(image.LocalFilePath ?? string.Empty),
                        FileType = FileObjectType.Picture,
                        FilePath = FindServerPath(files, UploadTypes.资源, image.ID) ?? image.ServerFilePath,
                        VoicePath = FindServerPath(files, UploadTypes.素材语音, image.ID)
                    };
                    SetPlacement(model, element, groupId);
                    page.PageFileList.Add(model);
                }
            }
        }

        /// <summary>
        /// The outline a shape and a text box both carry.
        /// </summary>
        private static void SetOutline(PageShapeModel model, Geometry data, Brush fill, Brush stroke, double strokeThickness)
        {
            // Geometry text in invariant culture is path markup that BuildSlideXml writes back as
            // Data. A null geometry is stored empty, and on load it turns into a bounding
            // rectangle.
            model.ShapeData = data == null ? string.Empty : data.ToString(CultureInfo.InvariantCulture);
            model.FillColor = ColorText(fill);
            model.StrokeColor = ColorText(stroke);
            model.StrokeThickness = strokeThickness;
        }

        /// <summary>
        /// IsGroup is 1 exactly when groupId is non-empty. Canvas.GetLeft and GetTop return NaN for
        /// an element never positioned, and an unset Width or Height is also NaN; all of these are
        /// stored as 0.
        /// </summary>
        private static void SetPlacement(PageElementModel model, Element element, string groupId)
        {
            model.GroupId = groupId;
            model.IsGroup = string.IsNullOrEmpty(groupId) ? 0 : 1;
            model.IsHidden = element.ShowMaskLayer ? 1 : 0;
            model.IsLocked = element.IsLocked ? 1 : 0;
            model.LeftX = ZeroIfNaN(Canvas.GetLeft(element));
            model.TopY = ZeroIfNaN(Canvas.GetTop(element));
            model.Width = ZeroIfNaN(element.Width);
            model.Height = ZeroIfNaN(element.Height);
            // Rotation is read only when RenderTransform is a plain RotateTransform; any other
            // transform, such as a TransformGroup, is saved as 0.
            var rotate = element.RenderTransform as RotateTransform;
            model.Rotate = rotate == null ? 0 : rotate.Angle;
            model.ScaleX = element.ScaleX;
            model.ScaleY = element.ScaleY;
            model.ZIndex = Canvas.GetZIndex(element);
        }

        private static double ZeroIfNaN(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        /// <summary>
        /// A null or non-solid brush is saved as Colors.Transparent, "#00FFFFFF", the same value
        /// AddShapeXml uses when a colour is missing.
        /// </summary>
        private static string ColorText(Brush brush)
        {
            var solid = brush as SolidColorBrush;
            return (solid != null ? solid.Color : Colors.Transparent).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Matches on location only, so any underline or strikethrough decoration counts, whatever
        /// its pen.
        /// </summary>
        private static bool HasDecoration(TextDecorationCollection decorations, TextDecorationLocation location)
        {
            return decorations != null && decorations.Any(p => p.Location == location);
        }

        /// <summary>
        /// Unknown resource types become Other. ToResourceType maps Other back to Picture, so such
        /// a resource returns as a picture.
        /// </summary>
        private static FileObjectType ToFileType(ResourceTypes type)
        {
            switch (type)
            {
                case ResourceTypes.Video: return FileObjectType.Video;
                case ResourceTypes.Flash: return FileObjectType.Flash;
                case ResourceTypes.Audio: return FileObjectType.Music;
                case ResourceTypes.Picture: return FileObjectType.Picture;
                default: return FileObjectType.Other;
            }
        }
        #endregion

        #region CoursewareModel -> Presentation
        /// <summary>
        /// Returns at once when the model or document is null. A model without pages only updates
        /// the name, summary and teaching plan and keeps the current slides. The document id is
        /// replaced only when model.Id parses as a Guid.
        /// </summary>
        public static void LoadCourseware(CoursewareModel model, Presentation document, List<FileDownloadModel> files)
        {
            if (model == null || document == null)
            {
                return;
            }
            files = files ?? new List<FileDownloadModel>();
            Guid id;
            if (Guid.TryParse(model.Id, out id))
            {
                document.ID = id;
            }
            document.Name = model.CoursewareName;
            document.Summary = model.Summary;
            document.Rtf = model.TeachPlan;

            if (model.PageList == null || model.PageList.Count == 0)
            {
                return;
            }

            // Slides are cleared only here, once there are pages to replace them.
            document.Slides.Clear();
            // The shared brush comes from the background download owned by the courseware id. When
            // that file is absent, it is an empty BrushModel.
            BrushModel common = CreateBrush(model.Id, model.BackgroundType, model.Background, FindLocalPath(files, DownloadTypes.课件背景, model.Id));
            document.CommonBackground = common;

            int index = 1;
            // If DeserializeSlide throws, the page is logged and skipped without using up an
            // Index. A failure later in the block is also logged, but only after the Index was
            // taken.
            foreach (PageModel page in model.PageList.OrderBy(p => p.OrderNum))
            {
                try
                {
                    // The XML carries local download paths, so the deserialized elements take
                    // their sources from the files already on disk.
                    Slide slide = SerializeHelper.DeserializeSlide(BuildSlideXml(page, files), true);
                    slide.Index = index++;
                    // The shared brush serves only when it has its file (the download list fetches the courseware's own
                    // background for an image, not a scene); else the page's own downloaded background is used.
                    if (page.BackgroundType == model.BackgroundType && page.Background == model.Background
                        && (model.BackgroundType == BackgroundColor || common.BrushType == BrushTypes.ImageBrush))
                    {
                        slide.BackgroundBrush = common;
                    }
                    else
                    {
                        // Falls back to the background download owned by the page id; CreateBrush
                        // gives an empty BrushModel when that file is missing.
                        slide.BackgroundBrush = CreateBrush(page.BackgroundId, page.BackgroundType, page.Background, FindLocalPath(files, DownloadTypes.课件背景, page.Id));
                    }
                    // The ink file is read with StrokeCollection's stream constructor. A missing
                    // or failed download leaves the empty Strokes from the XML.
                    string strokes = FindLocalPath(files, DownloadTypes.课件笔迹, page.Id);
                    if (strokes != null && File.Exists(strokes))
                    {
                        using (FileStream fs = File.OpenRead(strokes))
                        {
                            slide.Strokes = new StrokeCollection(fs);
                        }
                    }
                    string cover = FindLocalPath(files, DownloadTypes.页面截图, page.Id);
                    if (cover != null)
                    {
                        slide.SlideCoverPath = cover;
                    }
                    // The resources came from the server: they keep their server path and are
                    // not uploaded again.
                    var resourceFiles = ResourceFiles(page).ToList();
                    // Pairs resources by position. This relies on the deserialized ResourceList
                    // holding the non-image page files in the order BuildSlideXml wrote them, and
                    // the loop stops at the shorter list.
                    for (int i = 0; i < slide.ResourceList.Count && i < resourceFiles.Count; i++)
                    {
                        slide.ResourceList[i].Id = resourceFiles[i].FileId;
                        slide.ResourceList[i].ServerFilePath = resourceFiles[i].FilePath;
                        slide.ResourceList[i].SourceType = SourceTypes.FromNet;
                    }
                    // These handlers forward selection changes and image-resource playback from
                    // each loaded slide to the document.
                    slide.SelectElementChanged += (o, arg) => document.OnSelectElementChanged(o, arg);
                    slide.PlayImageResource += (o, arg) => document.OnPlayImageResource(o, arg);
                    document.Slides.Add(slide);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            // Pushes the ink mode to the slides just added.
            document.Mode = document.Mode;
            // When every page failed, a new blank slide is created so the document is not left
            // without slides.
            if (document.Slides.Count > 0)
            {
                document.CurrentSlide = document.Slides[0];
            }
            else
            {
                document.CreateNewSlide();
            }
        }

        /// <summary>
        /// Colour type parses the string with ColorConverter, for example "#FF336699". Image and
        /// scene types need the downloaded file to exist, and keep the given id (a new Guid when it
        /// is empty), the local file and the server path. A missing file, or any exception, which
        /// is logged, gives a parameterless BrushModel.
        /// </summary>
        private static BrushModel CreateBrush(string id, int backgroundType, string background, string localFile)
        {
            try
            {
                if (backgroundType == BackgroundColor)
                {
                    return new BrushModel(new SolidColorBrush((Color)ColorConverter.ConvertFromString(background)));
                }
                if (localFile != null && File.Exists(localFile))
                {
                    return new BrushModel(string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id, localFile, background, SourceTypes.FromNet)
                    {
                        IsScene = backgroundType == BackgroundScene
                    };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new BrushModel();
        }
        #endregion

        #region WPF-free parts
        /// <summary>
        /// Server path of the uploaded file of that kind and owner, null when none was uploaded.
        /// </summary>
        public static string FindServerPath(List<FileUploadModel> files, UploadTypes type, string id)
        {
            // The first matching record wins and failed uploads are skipped, so a failed attempt
            // followed by a successful one resolves to the successful path.
            var file = files == null ? null : files.FirstOrDefault(p => p.UploadType == type && p.Id == id && !p.IsError);
            return file == null ? null : file.ServerFilePath;
        }

        /// <summary>
        /// Local path of the downloaded file of that kind and owner, null when it failed or is absent.
        /// </summary>
        public static string FindLocalPath(List<FileDownloadModel> files, DownloadTypes type, string id)
        {
            // Works the same way as FindServerPath, but on download records and their
            // LocalFilePath.
            var file = files == null ? null : files.FirstOrDefault(p => p.DownloadType == type && p.Id == id && !p.IsError);
            return file == null ? null : file.LocalFilePath;
        }

        /// <summary>
        /// True for a page file placed on the page as an image element (a picture with a size);
        /// the others belong to the page's resource strip.
        /// </summary>
        public static bool IsPageImage(PageFileModel file)
        {
            // For example, a picture saved with Width 0 goes to the strip, while the same picture
            // at 200×150 is an element.
            return file.FileType == FileObjectType.Picture && file.Width > 0 && file.Height > 0;
        }

        /// <summary>
        /// Yields only the non-image files, in PageFileList order; this is the order BuildSlideXml
        /// gives the ResourceList and that LoadCourseware's positional pairing depends on.
        /// </summary>
        private static IEnumerable<PageFileModel> ResourceFiles(PageModel page)
        {
            return page.PageFileList == null ? Enumerable.Empty<PageFileModel>() : page.PageFileList.Where(p => !IsPageImage(p));
        }

        /// <summary>
        /// The slide XML of 002's SerializeHelper in its raw-path form (file paths, not package
        /// ids), built from a page of the server and the downloaded files.
        /// </summary>
        public static XElement BuildSlideXml(PageModel page, List<FileDownloadModel> files)
        {
            XElement slide = new XElement("Slide",
                new XElement("ID", page.Id),
                // A size never measured (0) leaves the slide to its layout (NaN).
                new XElement("Width", page.Width > 0 ? page.Width : double.NaN),
                new XElement("Height", page.Height > 0 ? page.Height : double.NaN),
                new XElement("Index", page.OrderNum),
                new XElement("Strokes"));

            // children holds the top-level elements of SlidePart. all holds every element next to
            // its model, so group nesting can be resolved after all kinds are built.
            var children = new List<XElement>();
            var all = new List<KeyValuePair<PageElementModel, XElement>>();
            foreach (var item in page.GroupList ?? new List<PageGroupModel>())
            {
                // Element type codes in the XML are 2 for a group, 0 for a shape, 4 for text, 1
                // for a material and 3 for a page image. The group lookup further down matches on
                // "2".
                all.Add(new KeyValuePair<PageElementModel, XElement>(item, ElementXml(item, 2, item.Id)));
            }
            foreach (var item in page.ShapeList ?? new List<PageShapeModel>())
            {
                var xe = ElementXml(item, 0, item.Id);
                AddShapeXml(xe, item);
                all.Add(new KeyValuePair<PageElementModel, XElement>(item, xe));
            }
            foreach (var item in page.TextList ?? new List<PageTextModel>())
            {
                // A text element gets the shape outline fields and then its typography. A missing
                // colour becomes opaque black, and a size that is not positive becomes 12.
                var xe = ElementXml(item, 4, item.Id);
                AddShapeXml(xe, item);
                xe.Add(new XElement("TextAlignment", item.TextAlignment),
                    new XElement("Text", item.TextContent ?? string.Empty),
                    new XElement("Foreground", ColorOr(item.FontColor, "#FF000000")),
                    new XElement("FontSize", item.FontSize > 0 ? item.FontSize : 12d),
                    new XElement("FontFamily", string.IsNullOrEmpty(item.FontFamily) ? "Microsoft YaHei" : item.FontFamily),
                    new XElement("IsItalic", item.IsItalic == 1),
                    new XElement("IsBold", item.IsBold == 1),
                    new XElement("IsUnderline", item.IsUnderLine == 1),
                    new XElement("IsStrikethrough", item.IsMiddleLine == 1),
                    new XElement("SourceType", (int)SourceTypes.FromNet),
                    new XElement("AudioFilePath", FindLocalPath(files, DownloadTypes.文字语音, item.Id) ?? string.Empty));
                all.Add(new KeyValuePair<PageElementModel, XElement>(item, xe));
            }
            foreach (var item in page.MaterialList ?? new List<PageMaterialModel>())
            {
                var xe = ElementXml(item, 1, item.Id);
                // ElementXml writes ServerId empty; a material overwrites it with its MaterialId.
                xe.Element("ServerId").Value = item.MaterialId ?? string.Empty;
                // Source is the local download and is empty when it failed; ServerFilePath keeps
                // the server copy.
                xe.Add(new XElement("Source", FindLocalPath(files, DownloadTypes.素材, item.Id) ?? string.Empty),
                    new XElement("SourceType", (int)SourceTypes.FromNet),
                    new XElement("ServerFilePath", item.MaterialPath ?? string.Empty),
                    new XElement("AudioFilePath", FindLocalPath(files, DownloadTypes.素材语音, item.Id) ?? string.Empty));
                all.Add(new KeyValuePair<PageElementModel, XElement>(item, xe));
            }
            var resources = new XElement("ResourceList");
            foreach (var item in page.PageFileList ?? new List<PageFileModel>())
            {
                // A sized picture becomes a canvas element keyed by FileId. Any other file becomes
                // a strip Resource whose Url prefers the local download, then the server FilePath.
                if (IsPageImage(item))
                {
                    var xe = ElementXml(item, 3, item.FileId);
                    xe.Add(new XElement("Source", FindLocalPath(files, DownloadTypes.资源, item.FileId) ?? string.Empty),
                        new XElement("SourceType", (int)SourceTypes.FromNet),
                        new XElement("ServerFilePath", item.FilePath ?? string.Empty),
                        new XElement("AudioFilePath", FindLocalPath(files, DownloadTypes.资源语音, item.FileId) ?? string.Empty));
                    all.Add(new KeyValuePair<PageElementModel, XElement>(item, xe));
                }
                else
                {
                    // Videos are not downloaded: they play from the server.
                    resources.Add(new XElement("Resource",
                        new XElement("Id", item.FileId),
                        new XElement("Name", item.FileName ?? string.Empty),
                        new XElement("SourceType", (int)SourceTypes.FromNet),
                        new XElement("ResourceType", (int)ToResourceType(item.FileType)),
                        new XElement("Url", FindLocalPath(files, DownloadTypes.资源, item.FileId) ?? item.FilePath ?? string.Empty)));
                }
            }

            // Members go into their group's element; groups themselves may sit in a group.
            var byId = all.Where(p => p.Value.Element("ElementType").Value == "2").ToDictionary(p => p.Value.Element("ID").Value, p => p.Value);
            // An element goes inside its group's XElement only when it is marked grouped, names a
            // group present on this page, and that group is not itself. Otherwise it is placed at
            // top level with IsGroup false and ParentID cleared, so a member whose group record is
            // missing still shows on the slide.
            foreach (var pair in all)
            {
                XElement parent;
                if (pair.Key.IsGroup == 1 && !string.IsNullOrEmpty(pair.Key.GroupId) && byId.TryGetValue(pair.Key.GroupId, out parent) && parent != pair.Value)
                {
                    // The group XElement is the same instance wherever it ends up, so members
                    // appended here travel with it if it is itself nested in another group.
                    parent.Add(pair.Value);
                }
                else
                {
                    pair.Value.Element("IsGroup").Value = "false";
                    pair.Value.Element("ParentID").Value = string.Empty;
                    children.Add(pair.Value);
                }
            }
            // Strip resources go after SlidePart as a sibling, not inside it.
            slide.Add(new XElement("SlidePart", children), resources);
            return slide;
        }

        /// <summary>
        /// Builds the fields every element kind shares. A null id gets a new Guid, and the booleans
        /// are written as "true" or "false". RotateAngle takes Rotate, which GetCourseware reads
        /// from a RotateTransform.
        /// </summary>
        private static XElement ElementXml(PageElementModel item, int elementType, string id)
        {
            return new XElement("Element",
                new XElement("ElementType", elementType),
                new XElement("Left", item.LeftX),
                new XElement("Top", item.TopY),
                new XElement("Width", item.Width),
                new XElement("Height", item.Height),
                new XElement("ID", id ?? Guid.NewGuid().ToString()),
                new XElement("ServerId", string.Empty),
                new XElement("zIndex", item.ZIndex),
                new XElement("IsGroup", item.IsGroup == 1),
                new XElement("ParentID", item.IsGroup == 1 ? item.GroupId ?? string.Empty : string.Empty),
                new XElement("ShowMaskLayer", item.IsHidden == 1),
                new XElement("IsLocked", item.IsLocked == 1),
                // 0 means the scale was never set.
                new XElement("ScaleX", item.ScaleX == 0 ? 1d : item.ScaleX),
                new XElement("ScaleY", item.ScaleY == 0 ? 1d : item.ScaleY),
                new XElement("RotateAngle", item.Rotate));
        }

        /// <summary>
        /// For example, Width 100 and Height 50 with no data give "M0,0 L100,0 L100,50 L0,50 Z". A
        /// missing fill or stroke becomes transparent white.
        /// </summary>
        private static void AddShapeXml(XElement xe, PageShapeModel item)
        {
            // A shape without outline data gets its bounding rectangle.
            string data = string.IsNullOrWhiteSpace(item.ShapeData)
                ? string.Format(CultureInfo.InvariantCulture, "M0,0 L{0},0 L{0},{1} L0,{1} Z", item.Width, item.Height)
                : item.ShapeData;
            xe.Add(new XElement("Data", data),
                new XElement("Fill", ColorOr(item.FillColor, "#00FFFFFF")),
                new XElement("Stroke", ColorOr(item.StrokeColor, "#00FFFFFF")),
                new XElement("StrokeThickness", item.StrokeThickness),
                new XElement("StrokeDashArray", item.StrokeStyle ?? string.Empty));
        }

        /// <summary>
        /// Only null or empty counts as missing; a value that is not a colour passes through
        /// unchanged.
        /// </summary>
        private static string ColorOr(string color, string fallback)
        {
            return string.IsNullOrEmpty(color) ? fallback : color;
        }

        /// <summary>
        /// Music becomes Audio; anything unrecognised, Other and Picture included, becomes Picture.
        /// </summary>
        private static ResourceTypes ToResourceType(FileObjectType type)
        {
            switch (type)
            {
                case FileObjectType.Video: return ResourceTypes.Video;
                case FileObjectType.Flash: return ResourceTypes.Flash;
                case FileObjectType.Music: return ResourceTypes.Audio;
                default: return ResourceTypes.Picture;
            }
        }
        #endregion
    }
}

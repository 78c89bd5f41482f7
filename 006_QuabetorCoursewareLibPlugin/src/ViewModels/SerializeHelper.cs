/*
 * Builds the XML description of a courseware package from model objects: a Courseware element that
 * lists one Slide file per page, and a per-page Slide element with strokes, background, a tree of
 * page elements and a resource list. Referenced files are not embedded. Each gets a fresh GUID,
 * and CopyFile records it twice: GUID to package-relative path in relationships, and source to
 * absolute target in relationshipList. SerializePresentation clears both and sets saveRootDir, so
 * it must run first, then SerializeSilde for each page. After that, SerializeRelationships prunes
 * Resources and emits the ID table, and GetRelationshipList hands the queued copies to the caller.
 * All of this state is static and shared across calls.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq; 
using System.Windows.Media;
using System.Linq;
using System.Windows.Resources;
using System.IO.Compression;
using System.Globalization;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCenter.Models;
using Growing.Authorware.Models;
using System.Windows.Documents;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    public class SerializeHelper
    {
        /// <summary>
        /// Base folder for every absolute target path and for Courseware.rtf; it is set only by
        /// SerializePresentation, so slide serialization before that call resolves targets against
        /// the previous or empty root.
        /// </summary>
        private static string saveRootDir = string.Empty;//保存的根目录
        private static string openRootDir = string.Empty;
        /// <summary>
        /// Maps each fresh GUID to its package-relative target, such as
        /// Resources\Strokes\Slide3.isf; it becomes the Relationships element and also decides
        /// which files ClearUselessRessouce keeps.
        /// </summary>
        private static Dictionary<string, string> relationships = new Dictionary<string, string>();
        /// <summary>
        /// 收集的关联列表
        /// </summary>
        private static List<RelationshipModel> relationshipList = new List<RelationshipModel>();
        /// <summary>
        /// 新旧ID列表
        /// </summary>
        private static Dictionary<string, string> mappingOldToNewIDs = new Dictionary<string, string>();

        #region 序列化

        /// <summary>
        /// 序列化课件
        /// </summary>
        public static XElement SerializePresentation(CoursewareModel model, string saveDir)
        {
            // Created outside the try so that on failure the caller still gets the fields added
            // before the exception, not null.
            XElement courseElement = new XElement("Courseware");
            try
            {
                // Resets the shared tables so a new package starts empty; entries queued by
                // earlier SerializeSilde calls are dropped here, which is why this call comes
                // before the slides.
                relationships.Clear();
                relationshipList.Clear();
                // Must be assigned before SerializeRtf runs below, because that call writes
                // Courseware.rtf under this folder.
                saveRootDir = saveDir;


                // CreateTime uses the current culture's default date format, and SerializeRtf is
                // evaluated here as one of the argument values, so the rtf file is written while
                // this element is built.
                courseElement.Add(new XElement("ID", model.Id),
                  new XElement("Name", model.CoursewareName),
                  new XElement("Summary", model.Summary),
                  new XElement("IsDrafts", "false"),
                  new XElement("CreateTime", DateTime.Now.ToString()),
                  SerializeRtf(model.TeachPlan),
                  new XElement("AdderId", model.AdderId));

                // Only references to slide files go here; the slide content itself comes from
                // separate SerializeSilde calls.
                XElement slidesElement = new XElement("Slides");//可支持多页课件

                // File names follow list position, not OrderNum: the third page in PageList
                // becomes Slides/Slide_2.xml even if its OrderNum is 7.
                for (int i = 0; i < model.PageList.Count; i++)
                {
                    XElement slideElement = new XElement("Slide");

                    slideElement.Add(new XElement("ID", model.PageList[i].Id));
                    slideElement.Add(new XElement("File", string.Format("Slides/Slide_{0}.xml", i)));

                    slidesElement.Add(slideElement);
                }

                courseElement.Add(slidesElement);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; a failure partway through returns a Courseware
                // element missing Slides or later fields.
                LogHelper.Error(ex);
            }

            return courseElement;
        }

        /// <summary>
        /// 序列化单页
        /// </summary>
        public static XElement SerializeSilde(PageModel page, bool isCopyFile)
        {
            XElement slideElement = new XElement("Slide");

            try
            {
                // Index takes OrderNum, which also names the stroke file, so pages sharing an
                // OrderNum share Slide{n}.isf.
                slideElement.Add(new XElement("ID", page.Id),
                    new XElement("Width", page.Width),
                    new XElement("Height", page.Height),
                    new XElement("Index", page.OrderNum));

                // Children appear in this fixed order: Strokes, Background, SlidePart,
                // ResourceList. SerializeSlidePart and SerializeResources have no own try, so an
                // exception in either skips the rest and the slide lacks those parts.
                slideElement.Add(SerializeStrokes(page));
                slideElement.Add(SerializeBackground(page));
                slideElement.Add(SerializeSlidePart(page));
                slideElement.Add(SerializeResources(page));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return slideElement;
        }

        /// <summary>
        /// Unlike other files, the rich text is written to disk here right away instead of being
        /// queued in relationshipList, and it is registered in relationships without CopyFile.
        /// </summary>
        private static XElement SerializeRtf(string rtf)
        {
            try
            {
                // Null or empty text, or a failed write, produces an empty Rtf element with no
                // relationship entry.
                if (!string.IsNullOrEmpty(rtf))
                {
                    // The file sits at the package root, outside Resources, so
                    // ClearUselessRessouce never deletes it.
                    var targetFile = Path.Combine(saveRootDir, "Courseware.rtf");
                    var relationshipID = Guid.NewGuid().ToString();
                    File.WriteAllText(targetFile, rtf);

                    relationships.Add(relationshipID, "Courseware.rtf");
                    var xElement = new XElement("Rtf", relationshipID);
                    return xElement;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new XElement("Rtf");

        }

        private static XElement SerializeStrokes(PageModel page)
        {
            try
            {
                // A page with no PaintPath gets an empty Strokes element and nothing is queued.
                if (!string.IsNullOrEmpty(page.PaintPath))
                {
                    string strokeRelationshipID = Guid.NewGuid().ToString();
                    // The stroke file is named by OrderNum, so two pages with the same OrderNum
                    // share one target path. The last one queued overwrites the others.
                    string targetFile = string.Format("Resources\\Strokes\\Slide{0}.isf", page.OrderNum);

                    CopyFile(strokeRelationshipID, page.PaintPath, targetFile);

                    var strokeElement = new XElement("Strokes", strokeRelationshipID);

                    return strokeElement;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new XElement("Strokes");
        }

        /// <summary>
        /// Lists the non-image page files as attachments; image files are skipped here because
        /// SerializeSlidePart places them on the page as image elements.
        /// </summary>
        private static XElement SerializeResources(PageModel page)
        {
            var resourceRootElement = new XElement("ResourceList");
            if (page.PageFileList != null && page.PageFileList.Count > 0)
            {
                foreach (var pageFile in page.PageFileList)
                {
                    if (pageFile.FileType == FileObjectType.Image)
                        continue;
                    var resourceElement = new XElement("Resource");
                    resourceElement.Add(new XElement("Id", pageFile.FileId),
                        new XElement("Name", pageFile.FileName),
                        new XElement("SourceType", 0));
                    // Text, Excel and PPT map to ResourceType 0, 1 and 2; any other non-image type
                    // gets no ResourceType element at all.
                    switch (pageFile.FileType)
                    {
                        case FileObjectType.Text:
                            resourceElement.Add(new XElement("ResourceType", 0));
                            break;
                        case FileObjectType.Excel:
                            resourceElement.Add(new XElement("ResourceType", 1));
                            break;
                        case FileObjectType.PPT:
                            resourceElement.Add(new XElement("ResourceType", 2));
                            break;
                    }
                    // Url holds the relationship GUID, not a path; a reader resolves it through
                    // the Relationships table.
                    var guid = Guid.NewGuid().ToString();
                    resourceElement.Add(new XElement("Url", guid));
                    // Target paths use only the source file name, so two different sources with
                    // the same name in one folder map to one package file. Whichever is queued
                    // last is the one kept.
                    string targetFile = string.Format("Resources\\SlideResources\\{0}", Path.GetFileName(pageFile.FilePath));
                    CopyFile(guid, pageFile.FilePath, targetFile);
                    resourceRootElement.Add(resourceElement);
                }
            }
            return resourceRootElement;
        }

        /// <summary>
        /// Builds a one-level tree: groups are serialized first so that members processed later can
        /// find their parent by ID. A member with IsGroup 1 whose GroupId matches no top-level ID
        /// is dropped without any output. Example: group G1 and shape S1 with IsGroup 1 and GroupId
        /// G1 give an Element G1 that contains Element S1 after G1's own fields.
        /// </summary>
        private static XElement SerializeSlidePart(PageModel page)
        {
            XElement lastElement = new XElement("SlidePart");

            List<XElement> children = new List<XElement>();
            if (page.GroupList != null && page.GroupList.Count > 0)
            {
                // Every group goes to the top level whatever its own IsGroup value, so groups are
                // never nested inside each other.
                foreach (var item in page.GroupList)
                {
                    var element = SeriealizeGroupElement(item);
                    children.Add(element);
                }
            }
            if (page.ShapeList != null && page.ShapeList.Count > 0)
            {
                foreach (var item in page.ShapeList)
                {
                    var element = SeriealizeShapeElement(item);
                    if (item.IsGroup == 1)
                    {
                        // Only top-level entries are searched, matched on their ID child text,
                        // which every serializer in this class writes.
                        var parentElement = children.FirstOrDefault(p => p.Element("ID").Value == item.GroupId);
                        if (parentElement != null)
                        {
                            parentElement.Add(element);
                        }
                    }
                    else
                    {
                        children.Add(element);
                    }
                }
            }
            if (page.TextList != null && page.TextList.Count > 0)
            {
                foreach (var item in page.TextList)
                {
                    var element = SeriealizeRichTextElement(item);
                    if (item.IsGroup == 1)
                    {

                        var parentElement = children.FirstOrDefault(p => p.Element("ID").Value == item.GroupId);
                        if (parentElement != null)
                        {
                            parentElement.Add(element);
                        }
                    }
                    else
                    {
                        children.Add(element);
                    }
                }
            }
            // Materials and image files both become ElementType 1 entries, through two
            // SeriealizeImageElement overloads.
            if (page.MaterialList != null && page.MaterialList.Count > 0)
            {
                foreach (var item in page.MaterialList)
                {
                    var element = SeriealizeImageElement(item);
                    if (item.IsGroup == 1)
                    {
                        var parentElement = children.FirstOrDefault(p => p.Element("ID").Value == item.GroupId);
                        if (parentElement != null)
                        {
                            parentElement.Add(element);
                        }
                    }
                    else
                    {
                        children.Add(element);
                    }
                }
            }
            if (page.PageFileList != null && page.PageFileList.Count > 0)
            {
                foreach (var item in page.PageFileList)
                {
                    // Only image files become page elements; the other file types are written by
                    // SerializeResources instead.
                    if (item.FileType == FileObjectType.Image)
                    {
                        var element = SeriealizeImageElement(item);
                        if (item.IsGroup == 1)
                        {
                            var parentElement = children.FirstOrDefault(p => p.Element("ID").Value == item.GroupId);
                            if (parentElement != null)
                            {
                                parentElement.Add(element);
                            }
                        }
                        else
                        {
                            children.Add(element);
                        }
                    }
                }
            }

            // The order is groups, then ungrouped shapes, texts, materials and image files,
            // whatever their zIndex; members sit inside their group element.
            lastElement.Add(children);

            return lastElement;
        }

        /// <summary>
        /// 序列化资源ID关联
        /// </summary>
        public static XElement SerializeRelationships()
        {
            // Must run after every slide has been serialized, because pruning keeps only files
            // named in relationships; running it earlier deletes files that later slides still
            // need.
            ClearUselessRessouce(Path.Combine(saveRootDir, "Resources")); //清理没用的数据

            var relationshipsElement = new XElement("Relationships");

            foreach (var item in relationships)
            {
                var rElement = new XElement("Relationship");
                // Target is the package-relative path with backslash separators, as built by the
                // callers of CopyFile.
                rElement.Add(new XAttribute("Id", item.Key),
                    new XAttribute("Target", item.Value));
                relationshipsElement.Add(rElement);
            }
            return relationshipsElement;
        }

        /// <summary>
        /// Returns the live list itself, so the next SerializePresentation call clears the list the
        /// caller is holding.
        /// </summary>
        public static List<RelationshipModel> GetRelationshipList()
        {
            return relationshipList;
        }

        /// <summary>
        /// 背景图
        /// </summary>
        private static XElement SerializeBackground(PageModel page)
        {
            XElement bgElement = new XElement("Background");

            try
            {
                // BackgroundType 1 means a solid color and 2 marks a scene in IsScene; every value
                // other than 1, 2 included, is handled as an image file path.
                bgElement.Add(new XElement("Id", page.BackgroundId));
                bgElement.Add(new XElement("BrushType", page.BackgroundType));
                bgElement.Add(new XElement("IsScene", (page.BackgroundType == 2)));
                if (page.BackgroundType == 1)
                {
                    //纯颜色
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(page.Background));
                    var solidbrushElement = SerializeSolidColorBrush(brush);
                    bgElement.Add(solidbrushElement);
                }
                else
                {
                    var imageElement = new XElement("ImageBrush");
                    string guid = Guid.NewGuid().ToString();
                    imageElement.Add(new XElement("Source", guid),
                       new XElement("SourceType", 0));
                    // Named by source file name only, so two pages whose backgrounds share a name
                    // map to one package file.
                    string targetFile = string.Format("Resources\\Backgrounds\\{0}", Path.GetFileName(page.Background));
                    CopyFile(guid, page.Background, targetFile);

                    // The original source path is kept next to the GUID, so the element still
                    // shows where the image came from.
                    imageElement.Add(new XElement("ServerFilePath", page.Background));
                    bgElement.Add(imageElement);

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return bgElement;
        }

        /// <summary>
        /// ElementType 0 marks a shape; ServerId is always empty for shapes. FillColor and
        /// StrokeColor must parse as WPF colors, or the exception leaves this method and ends
        /// SerializeSilde's try early.
        /// </summary>
        private static XElement SeriealizeShapeElement(PageShapeModel element)
        {
            XElement shapeElement = new XElement("Element");

            shapeElement.Add(
                new XElement("ElementType", 0),
                    new XElement("Left", element.LeftX),
                    new XElement("Top", element.TopY),
                    new XElement("Width", element.Width),
                    new XElement("Height", element.Height),
                    new XElement("ID", element.Id),
                    new XElement("ServerId", string.Empty),
                    new XElement("zIndex", element.ZIndex),
                    new XElement("IsGroup", element.IsGroup == 1 ? true : false),
                    new XElement("ParentID", element.GroupId),
                    new XElement("ShowMaskLayer", element.IsHidden == 1 ? true : false),
                    new XElement("ScaleX", element.ScaleX),
                    new XElement("ScaleY", element.ScaleY),
                    new XElement("RotateAngle", element.Rotate),
                    new XElement("Data", element.ShapeData == null ? string.Empty : element.ShapeData.ToString()),//shape原始数据
                    new XElement("Fill", SerializeSolidColorBrush(new SolidColorBrush((Color)ColorConverter.ConvertFromString(element.FillColor)))),
                    new XElement("Stroke", SerializeSolidColorBrush(new SolidColorBrush((Color)ColorConverter.ConvertFromString(element.StrokeColor)))),
                    new XElement("StrokeThickness", element.StrokeThickness),
                    new XElement("StrokeDashArray", element.StrokeStyle)//虚线样式
                    );

            return shapeElement;
        }

        /// <summary>
        /// ElementType 4 marks rich text; TextAlignment is always written as 2, and the three
        /// brushes need parsable color strings.
        /// </summary>
        private static XElement SeriealizeRichTextElement(PageTextModel element)
        {
            XElement richTextElement = new XElement("Element");

            richTextElement.Add(
                new XElement("ElementType", 4),
                    new XElement("Left", element.LeftX),
                    new XElement("Top", element.TopY),
                    new XElement("Width", element.Width),
                    new XElement("Height", element.Height),
                    new XElement("ID", element.Id),
                    new XElement("ServerId", string.Empty),
                    new XElement("zIndex", element.ZIndex),
                    new XElement("IsGroup", element.IsGroup == 1 ? true : false),
                    new XElement("ParentID", element.GroupId),
                    new XElement("ShowMaskLayer", element.IsHidden == 1 ? true : false),
                    new XElement("ScaleX", element.ScaleX),
                    new XElement("ScaleY", element.ScaleY),
                    new XElement("RotateAngle", element.Rotate),
                    new XElement("Data", element.ShapeData == null ? string.Empty : element.ShapeData.ToString()),//shape原始数据
                    new XElement("Fill", SerializeSolidColorBrush(new SolidColorBrush((Color)ColorConverter.ConvertFromString(element.FillColor)))),
                    new XElement("Stroke", SerializeSolidColorBrush(new SolidColorBrush((Color)ColorConverter.ConvertFromString(element.StrokeColor)))),
                    new XElement("StrokeThickness", element.StrokeThickness),
                    new XElement("TextAlignment", 2),
                    new XElement("Text", element.TextContent),
                    new XElement("Foreground", SerializeSolidColorBrush(new SolidColorBrush((Color)ColorConverter.ConvertFromString(element.FontColor)))),
                    new XElement("FontSize", element.FontSize),
                    new XElement("FontFamily", element.FontFamily),
                    new XElement("IsItalic", element.IsItalic == 1 ? true : false),
                    new XElement("IsBold", element.IsBold == 1 ? true : false),
                    new XElement("SourceType", 0)
                    );

            // With no recording the AudioFilePath element is still written, but empty; otherwise
            // it holds a GUID and the recording is queued under SoundRecords by file name.
            if (string.IsNullOrEmpty(element.VoicePath))
            {
                richTextElement.Add(new XElement("AudioFilePath", string.Empty));
            }
            else
            {
                var guid = Guid.NewGuid().ToString();
                richTextElement.Add(new XElement("AudioFilePath", guid));

                string targetFile = string.Format("Resources\\SoundRecords\\{0}", Path.GetFileName(element.VoicePath));
                CopyFile(guid, element.VoicePath, targetFile);
            }

            // Underline and strikethrough come after AudioFilePath, so readers must look elements
            // up by name, not position.
            if (element.IsUnderLine == 1)
            {
                richTextElement.Add(new XElement("IsUnderline", true));
            }
            else
            {
                richTextElement.Add(new XElement("IsUnderline", false));
            }

            if (element.IsMiddleLine == 1)
            {
                richTextElement.Add(new XElement("IsStrikethrough", true));
            }
            else
            {
                richTextElement.Add(new XElement("IsStrikethrough", false));
            }
            return richTextElement;
        }

        /// <summary>
        /// ElementType 1 marks an image; ServerId carries MaterialId while ID keeps the page
        /// element's own Id.
        /// </summary>
        private static XElement SeriealizeImageElement(PageMaterialModel element)
        {
            XElement imageElement = new XElement("Element");

            var guid = Guid.NewGuid().ToString();

            imageElement.Add(new XElement("ElementType", 1),
                new XElement("Left", element.LeftX),
                    new XElement("Top", element.TopY),
                    new XElement("Width", element.Width),
                    new XElement("Height", element.Height),
                    new XElement("ID", element.Id),
                    new XElement("ServerId", element.MaterialId),
                    new XElement("zIndex", element.ZIndex),
                    new XElement("IsGroup", element.IsGroup == 1 ? true : false),
                    new XElement("ParentID", element.GroupId),
                    new XElement("ShowMaskLayer", element.IsHidden == 1 ? true : false),
                    new XElement("ScaleX", element.ScaleX),
                    new XElement("ScaleY", element.ScaleY),
                    new XElement("RotateAngle", element.Rotate),
                    new XElement("Source", guid),
                    new XElement("SourceType", 0),//如果是本地图片就是0，服务端为1
                    new XElement("IsChangeLayout", false)
                    );
            // The element Id adds a subfolder, so same-named pictures from different elements do
            // not collide: Id abc with C:\x\cat.png maps to
            // Resources\Materials\Pictrues\abc\cat.png.
            string targetFile = string.Format("Resources\\Materials\\Pictrues\\{0}\\{1}", element.Id, Path.GetFileName(element.MaterialPath));
            CopyFile(guid, element.MaterialPath, targetFile);


            if (string.IsNullOrEmpty(element.VoicePath))
            {
                imageElement.Add(new XElement("AudioFilePath", string.Empty));
            }
            else
            {
                // guid is reassigned, so the picture and the recording get separate relationship
                // IDs.
                guid = Guid.NewGuid().ToString();
                imageElement.Add(new XElement("AudioFilePath", guid));

                targetFile = string.Format("Resources\\SoundRecords\\{0}", Path.GetFileName(element.VoicePath));
                CopyFile(guid, element.VoicePath, targetFile);
            }

            // ServerFilePath keeps the original source path next to the GUID in Source.
            imageElement.Add(new XElement("ServerFilePath", element.MaterialPath));

            return imageElement;
        }

        /// <summary>
        /// Same layout as the material overload, but ID and ServerId both carry FileId and no audio
        /// is written.
        /// </summary>
        private static XElement SeriealizeImageElement(PageFileModel element)
        {
            XElement imageElement = new XElement("Element");

            var guid = Guid.NewGuid().ToString();

            imageElement.Add(new XElement("ElementType", 1),
                new XElement("Left", element.LeftX),
                    new XElement("Top", element.TopY),
                    new XElement("Width", element.Width),
                    new XElement("Height", element.Height),
                    new XElement("ID", element.FileId),
                    new XElement("ServerId", element.FileId),
                    new XElement("zIndex", element.ZIndex),
                    new XElement("IsGroup", element.IsGroup == 1 ? true : false),
                    new XElement("ParentID", element.GroupId),
                    new XElement("ShowMaskLayer", element.IsHidden == 1 ? true : false),
                    new XElement("ScaleX", element.ScaleX),
                    new XElement("ScaleY", element.ScaleY),
                    new XElement("RotateAngle", element.Rotate),
                    new XElement("Source", guid),
                    new XElement("SourceType", 0),//如果是本地图片就是0，服务端为1
                    new XElement("IsChangeLayout", false)
                    );
            // No per-element subfolder here, so two image files with the same name map to one
            // target, and the last one queued wins.
            string targetFile = string.Format("Resources\\Materials\\Pictrues\\{0}", Path.GetFileName(element.FilePath));
            CopyFile(guid, element.FilePath, targetFile);

            imageElement.Add(new XElement("ServerFilePath", element.FilePath));

            return imageElement;
        }

        /// <summary>
        /// ElementType 2 marks a group; it has no brushes or data, and its member elements are
        /// appended afterwards by SerializeSlidePart.
        /// </summary>
        private static XElement SeriealizeGroupElement(PageGroupModel element)
        {
            XElement groupElement = new XElement("Element");

            groupElement.Add(
                new XElement("ElementType", 2),
                    new XElement("Left", element.LeftX),
                    new XElement("Top", element.TopY),
                    new XElement("Width", element.Width),
                    new XElement("Height", element.Height),
                    new XElement("ID", element.Id),
                    new XElement("ServerId", string.Empty),
                    new XElement("zIndex", element.ZIndex),
                    new XElement("IsGroup", element.IsGroup == 1 ? true : false),
                    new XElement("ParentID", element.GroupId),
                    new XElement("ShowMaskLayer", element.IsHidden == 1 ? true : false),
                    new XElement("ScaleX", element.ScaleX),
                    new XElement("ScaleY", element.ScaleY),
                    new XElement("RotateAngle", element.Rotate)
                    );


            return groupElement;
        }

        private static XElement SerializeSolidColorBrush(SolidColorBrush brush)
        {
            var scBrushElement = new XElement("SolidColorBrush");
            // Invariant formatting writes the #AARRGGBB form, so opaque red is stored as #FFFF0000
            // on any machine culture.
            scBrushElement.Add(new XElement("Color", brush.Color.ToString(CultureInfo.InvariantCulture)));
            return scBrushElement;
        }
        #endregion

        #region 反序列化

        /// <summary>
        /// Accepts any string ColorConverter understands, including the #AARRGGBB text written
        /// above; invalid text makes ConvertFromString throw.
        /// </summary>
        private static SolidColorBrush DeserializeSolidColorBrush(string colorStr)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorStr));
        }
        #endregion

        #region 清理没用的资源

        /// <summary>
        /// Depth-first: subfolders are pruned before this folder's files, and emptied folders are
        /// left in place. A file survives if any relationship target has the same file name, even
        /// in another folder.
        /// </summary>
        private static void ClearUselessRessouce(string dir)
        {
            if (!Directory.Exists(dir)) return;

            var childDirs = Directory.GetDirectories(dir);
            foreach (var subDir in childDirs)
                ClearUselessRessouce(subDir);

            var files = Directory.GetFiles(dir);
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                // Compares names only, so a stale Resources\Backgrounds\a.png is kept while
                // Resources\SoundRecords\a.png is referenced.
                var referencedFile = relationships.Values.FirstOrDefault(t => Path.GetFileName(t) == fileName);
                if (string.IsNullOrEmpty(referencedFile)) File.Delete(file);
            }
        }

        /// <summary>
        /// Records the package ID for a file and queues the copy in relationshipList. No bytes are
        /// copied here; the caller reads GetRelationshipList and does the copy. A target already on
        /// disk is queued too; the caller skips the download when its length matches the source.
        /// </summary>
        private static void CopyFile(string id, string sourceFile, string targetFile)
        {
            try
            {
                var fileName = Path.GetFileName(sourceFile);
                // The queued target is absolute under saveRootDir, while relationships keep the
                // relative form for the XML.
                var saveFile1 = Path.Combine(saveRootDir, targetFile);
                var saveDir = Path.GetDirectoryName(saveFile1);

                // The folder is created now so the caller's later copy can write into it without
                // creating folders itself.
                if (!Directory.Exists(saveDir))
                    Directory.CreateDirectory(saveDir);
                relationshipList.Add(new RelationshipModel()
                {
                    Id = id,
                    SourceFile = sourceFile,
                    TargetFile = saveFile1
                });
                // Every call adds a relationship, so each XML reference stays resolvable. The IDs
                // are fresh GUIDs, so Add does not collide.
                // Any exception, including one from creating the folder, is logged, and the
                // element still carries an ID that has no Relationship entry.
                relationships.Add(id, targetFile);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion
    }
}

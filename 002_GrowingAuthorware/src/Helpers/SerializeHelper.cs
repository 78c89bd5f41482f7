/*
 * Turns a presentation and its slides into XML trees and back, moving bulky content into side
 * files under a package folder that the XML refers to by generated GUID ids. On save,
 * SerializePresentation resets the shared id-to-path map and sets the save folder. SerializeSilde
 * then runs once per slide, and SerializeRelationships comes last to prune unreferenced files and
 * emit the map; GetRelationshipList hands back the files still to be copied. On open,
 * DeserializePresentation loads Relationships.xml before anything resolves an id, and
 * DeserializeSlide rebuilds each slide with fresh ids. A paste flag makes both directions use raw
 * file paths instead of ids.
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
using Growing.Authorware.Core;
using Growing.Authorware.Elements;
using Growing.Authorware.Models;
using Growing.Authorware.Slides;
using Growing.AuthorwareCore.Helpers;

namespace Growing.Authorware.Helpers
{
    /// <summary>
    /// All members are static and share the fields below, so every save or open works on the same
    /// maps and folders; the serialize and deserialize paths meet only through relationships and
    /// mappingOldToNewIDs.
    /// </summary>
    public class SerializeHelper
    {
        /// <summary>
        /// Package folder of the current save; relative targets from CopyFile, SerializeRtf and
        /// SerializeStrokes are placed beneath it. It is set only by SerializePresentation.
        /// </summary>
        private static string saveRootDir = string.Empty;
        /// <summary>
        /// Package folder of the current open; every id resolved by GetRelationshipTarget is
        /// combined with it. It is set only by DeserializePresentation.
        /// </summary>
        private static string openRootDir = string.Empty;
        /// <summary>
        /// Maps relationship ids (new GUID strings) to paths relative to the package folder, such
        /// as "Resources\\Strokes\\Slide2.isf". It is filled while saving and emitted by
        /// SerializeRelationships, or filled from Relationships.xml while opening.
        /// </summary>
        private static Dictionary<string, string> relationships = new Dictionary<string, string>();
        /// <summary>
        /// Files that CopyFile found not yet present in the save folder, with their source and
        /// target paths, for the caller to copy; it is cleared together with relationships at the
        /// start of each save.
        /// </summary>
        private static List<RelationshipModel> relationshipList = new List<RelationshipModel>();
        /// <summary>
        /// Maps element ids read from XML to the new ids given on load, so ParentID values can be
        /// rewritten; entries persist across loads because nothing here clears it.
        /// </summary>
        private static Dictionary<string, string> mappingOldToNewIDs = new Dictionary<string, string>();

        #region Serialize

        /// <summary>
        /// Builds the Courseware root: presentation fields, an Rtf id, and a Slides list naming one
        /// file per slide by position, so three slides give Slides/Slide_0.xml to
        /// Slides/Slide_2.xml. It resets the shared maps first, so it must run before any
        /// SerializeSilde call of the same save. Exceptions are logged and the partly built root is
        /// still returned.
        /// </summary>
        public static XElement SerializePresentation(Presentation presentation, string saveDir)
        {
            XElement root = new XElement("Courseware");
            try
            {
                // Clearing here drops ids left by an earlier save or open, so
                // SerializeRelationships later emits only what this save registers.
                relationships.Clear();
                relationshipList.Clear();
                saveRootDir = saveDir;

                // CreateTime is the moment of saving, formatted with the current culture, and
                // DeserializePresentation does not read it back. SerializeRtf runs inside this
                // call and writes Courseware.rtf to the save folder as a side effect.
                root.Add(new XElement("ID", presentation.ID.ToString()), new XElement("Name", presentation.Name), new XElement("Summary", presentation.Summary), new XElement("IsDrafts", presentation.IsDrafts),
                    new XElement("CreateTime", DateTime.Now.ToString()), SerializeRtf(presentation.Rtf));

                var slides = new XElement("Slides");
                for (int i = 0; i < presentation.Slides.Count; i++)
                {
                    XElement slide = new XElement("Slide");
                    slide.Add(new XElement("ID", presentation.Slides[i].ID));
                    slide.Add(new XElement("File", string.Format("Slides/Slide_{0}.xml", i)));
                    slides.Add(slide);
                }
                root.Add(slides);
                // This runs after the list is built: any file in the Slides folder whose name is
                // not listed is deleted. With two slides, for example, an old Slide_4.xml left by
                // a longer save is removed.
                ClearUselessSlide(slides);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return root;
        }

        /// <summary>
        /// Writes one slide. When isCopyFile is true the slide gets a fresh ID and every referenced
        /// media file is registered through CopyFile, so the XML holds relationship ids; otherwise
        /// existing paths are written as they are. Width and Height come from the rendered
        /// ActualWidth and ActualHeight. Errors are logged and the partial element is returned.
        /// </summary>
        public static XElement SerializeSilde(Slide slide, bool isCopyFile)
        {
            XElement xSlide = new XElement("Slide");
            try
            {
                xSlide.Add(new XElement("ID", isCopyFile ? Guid.NewGuid().ToString() : slide.ID.ToString()), new XElement("Width", slide.ActualWidth), new XElement("Height", slide.ActualHeight), new XElement("Index", slide.Index));
                xSlide.Add(SerializeStrokes(slide));
                xSlide.Add(SerializeBackground(slide, isCopyFile));
                xSlide.Add(SerializeSlidePart(slide.Part, isCopyFile));
                xSlide.Add(SerializeResources(slide, isCopyFile));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return xSlide;
        }

        /// <summary>
        /// Writes non-empty RTF to the fixed file Courseware.rtf in the save folder and returns an
        /// Rtf element that holds a new relationship id for it. Empty or null RTF, or a failed
        /// write, yields an empty Rtf element, which DeserializeRtf reads as no text.
        /// </summary>
        private static XElement SerializeRtf(string rtf)
        {
            try
            {
                if (!string.IsNullOrEmpty(rtf))
                {
                    string id = Guid.NewGuid().ToString();
                    string filePath = "Courseware.rtf";
                    File.WriteAllText(Path.Combine(saveRootDir, filePath), rtf);
                    relationships.Add(id, filePath);
                    return new XElement("Rtf", id);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new XElement("Rtf");
        }

        /// <summary>
        /// Saves the slide's ink to Resources\\Strokes\\Slide{Index}.isf, named by slide index
        /// rather than by id, and returns the new relationship id. A slide with no strokes gets an
        /// empty Strokes element and no file.
        /// </summary>
        private static XElement SerializeStrokes(Slide slide)
        {
            try
            {
                if (slide.Strokes.Count > 0)
                {
                    string id = Guid.NewGuid().ToString();
                    string filePath = "Resources\\Strokes\\Slide" + slide.Index + ".isf";
                    slide.Save(Path.Combine(saveRootDir, filePath));
                    // Without this entry ClearUselessRessouce would delete the file just saved,
                    // since it spares only files whose names appear among the relationship
                    // targets.
                    relationships.Add(id, filePath);
                    return new XElement("Strokes", id);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new XElement("Strokes");
        }

        /// <summary>
        /// Lists the slide's resources. In copy mode each Url becomes a fresh relationship id
        /// registered through CopyFile; otherwise the stored Url is kept. Id and SourceType are
        /// written, but DeserializeSlide replaces them with a new id and Local.
        /// </summary>
        private static XElement SerializeResources(Slide slide, bool isCopyFile)
        {
            XElement xElmResourceList = new XElement("ResourceList");
            if (slide.ResourceList.Count > 0)
            {
                foreach (var model in slide.ResourceList)
                {
                    XElement xElmItem = new XElement("Resource");
                    var resourceModel = model;
                    xElmItem.Add(new XElement("Id", resourceModel.Id), new XElement("Name", resourceModel.Name), new XElement("SourceType", (int)resourceModel.SourceType), new XElement("ResourceType", (int)resourceModel.ResourceType));
                    // A new id is drawn for every resource, but it reaches the XML and the map
                    // only in copy mode.
                    string id = Guid.NewGuid().ToString();
                    if (isCopyFile)
                    {
                        xElmItem.Add(new XElement("Url", id));
                        // If CopyFile returns early because a non-video source file is missing,
                        // this id gets no entry in relationships; on open, DeserializeSlide checks
                        // ContainsKey and leaves that resource's Url unset.
                        CopyFile(id, resourceModel.Url, Growing.Authorware.Core.FileTypes.ResourceFile, resourceModel.ResourceType);
                    }
                    else
                    {
                        xElmItem.Add(new XElement("Url", resourceModel.Url));
                    }
                    xElmResourceList.Add(xElmItem);
                }
            }
            return xElmResourceList;
        }

        private static XElement SerializeSlidePart(SlidePart part, bool isCopyFile)
        {
            XElement xElementPart = new XElement("SlidePart");
            // Only children that are Element instances are written; any other child of the part is
            // skipped.
            xElementPart.Add(SerializeElements(part.Children.OfType<Growing.Authorware.Elements.Element>(), isCopyFile));
            return xElementPart;
        }

        /// <summary>
        /// Must run after every slide of the save has been serialized, because it first prunes the
        /// Resources folder against the ids registered so far and then writes each one as a
        /// Relationship with Id and Target attributes.
        /// </summary>
        public static XElement SerializeRelationships()
        {
            // Pruning compares file names only, so a file survives whenever any registered target
            // has the same name, whatever its subfolder.
            ClearUselessRessouce(Path.Combine(saveRootDir, "Resources"));
            XElement root = new XElement("Relationships");
            foreach (var item in relationships)
            {
                XElement xRelationship = new XElement("Relationship");
                xRelationship.Add(new XAttribute("Id", item.Key), new XAttribute("Target", item.Value));
                root.Add(xRelationship);
            }
            return root;
        }

        public static List<RelationshipModel> GetRelationshipList()
        {
            // Returns the live list rather than a copy; the next SerializePresentation clears it.
            return relationshipList;
        }

        /// <summary>
        /// Writes the background brush: a solid brush as its colour, any other brush as an
        /// ImageBrush with source, source type and server path. In copy mode the source becomes a
        /// relationship id for a copy under Resources\\Backgrounds. Otherwise the local path is
        /// written.
        /// </summary>
        private static XElement SerializeBackground(Slide slide, bool isCopyFile)
        {
            var xeBg = new XElement("Background");
            try
            {
                xeBg.Add(new XElement("Id", slide.BackgroundBrush.Id));
                xeBg.Add(new XElement("BrushType", (int)slide.BackgroundBrush.BrushType));
                xeBg.Add(new XElement("IsScene", slide.BackgroundBrush.IsScene));
                // Only SolidColorBrush takes the colour branch; every other brush type, not just
                // ImageBrush, is written as an image.
                if (slide.BackgroundBrush.BrushType == BrushTypes.SolidColorBrush)
                {
                    var solidColorBrush = SerializeSolidColorBrush(slide.BackgroundBrush.Brush as SolidColorBrush);
                    xeBg.Add(solidColorBrush);
                }
                else
                {
                    XElement xeImageBrush = new XElement("ImageBrush");
                    if (isCopyFile)
                    {
                        string id = Guid.NewGuid().ToString();
                        xeImageBrush.Add(new XElement("Source", id), new XElement("SourceType", (int)slide.BackgroundBrush.SourceType));
                        CopyFile(id, slide.BackgroundBrush.LocalFilePath, Growing.Authorware.Core.FileTypes.SlideBackgroundFile, ResourceTypes.Picture);
                    }
                    else
                    {
                        xeImageBrush.Add(new XElement("Source", slide.BackgroundBrush.LocalFilePath), new XElement("SourceType", (int)slide.BackgroundBrush.SourceType));
                    }
                    xeImageBrush.Add(new XElement("ServerFilePath", slide.BackgroundBrush.ServerFilePath));
                    xeBg.Add(xeImageBrush);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return xeBg;
        }

        /// <summary>
        /// Public entry point that never copies: file paths are written as they are, which is the
        /// form DeserializeElement reads back when isPaste is true.
        /// </summary>
        public static List<XElement> SerializeElements(IEnumerable<Growing.Authorware.Elements.Element> elements)
        {
            return SerializeElements(elements, false);
        }

        private static List<XElement> SerializeElements(IEnumerable<Growing.Authorware.Elements.Element> elements, bool isCopyFile)
        {
            List<XElement> xElements = new List<XElement>();
            foreach (var item in elements)
            {
                XElement xItem = SerializeElement(item, isCopyFile);
                xElements.Add(xItem);
            }
            return xElements;
        }

        /// <summary>
        /// Writes the fields common to all elements, then adds the fields of the concrete kind; an
        /// element of a type not matched below gets only the common fields.
        /// </summary>
        private static XElement SerializeElement(Growing.Authorware.Elements.Element element, bool isCopyFile)
        {
            XElement xItem = new XElement("Element");
            xItem.Add(new XElement("ElementType", (int)element.ElementType), new XElement("Left", Canvas.GetLeft(element)), new XElement("Top", Canvas.GetTop(element)),
                new XElement("Width", element.Width), new XElement("Height", element.Height),
                new XElement("ID", element.ID), new XElement("ServerId", element.ServerId), new XElement("zIndex", Canvas.GetZIndex(element)), new XElement("IsGroup", element.IsGroup),
                new XElement("ParentID", element.ParentID), new XElement("ShowMaskLayer", element.ShowMaskLayer), new XElement("ScaleX", element.ScaleX), new XElement("ScaleY", element.ScaleY),
                new XElement("IsLocked", element.IsLocked));
            // Only a RotateTransform is recorded. Any other render transform is stored as angle 0,
            // and DeserializeElement always rebuilds a RotateTransform from this value.
            if (element.RenderTransform is RotateTransform)
            {
                RotateTransform rotateTransform = element.RenderTransform as RotateTransform;
                xItem.Add(new XElement("RotateAngle", rotateTransform.Angle));
            }
            else
            {
                xItem.Add(new XElement("RotateAngle", 0d));
            }
            // ImageElement covers both material and resource images; the ElementType among the
            // common fields tells DeserializeElement which reader to use.
            if (element is ShapeElement)
            {
                SeriealizeShapeElement((ShapeElement)element, xItem);
            }
            else if (element is RichTextElement)
            {
                SeriealizeRichTextElement((RichTextElement)element, xItem, isCopyFile);
            }
            else if (element is ImageElement)
            {
                SeriealizeImageElement((ImageElement)element, xItem, isCopyFile);
            }
            else if (element is GroupElement)
            {
                SeriealizeGroupElement((GroupElement)element, xItem, isCopyFile);
            }
            return xItem;
        }

        /// <summary>
        /// Fill and Stroke must be SolidColorBrush instances, because the cast result goes to
        /// SerializeSolidColorBrush, which reads the brush's Color. Each colour is wrapped in an
        /// extra element, and the reader takes the outer element's Value, which is the colour text
        /// of the nested one. This IsLocked is a second one; DeserializeElement reads the first
        /// through Element.
        /// </summary>
        private static void SeriealizeShapeElement(ShapeElement shape, XElement xe)
        {
            xe.Add(new XElement("Data", shape.Data == null ? string.Empty : shape.Data.ToString()),
                new XElement("Fill", SerializeSolidColorBrush(shape.Fill as SolidColorBrush)), new XElement("Stroke", SerializeSolidColorBrush(shape.Stroke as SolidColorBrush)),
                new XElement("StrokeThickness", shape.StrokeThickness), new XElement("StrokeDashArray", shape.StrokeDashArray.ToString()), new XElement("IsLocked", shape.IsLocked));
        }

        /// <summary>
        /// Font style and weight are reduced to two flags, so a weight such as SemiBold is saved as
        /// not bold and reloads as Normal. Foreground, Fill and Stroke must all be solid brushes.
        /// </summary>
        private static void SeriealizeRichTextElement(RichTextElement text, XElement xe, bool isCopyFile)
        {
            xe.Add(new XElement("Data", text.Data == null ? string.Empty : text.Data.ToString()), new XElement("Fill", SerializeSolidColorBrush(text.Fill as SolidColorBrush)),
                new XElement("Stroke", SerializeSolidColorBrush(text.Stroke as SolidColorBrush)), new XElement("StrokeThickness", text.StrokeThickness), new XElement("TextAlignment", (int)text.TextAlignment),
                new XElement("Text", text.Text), new XElement("Foreground", SerializeSolidColorBrush(text.Foreground as SolidColorBrush)), new XElement("FontSize", text.FontSize),
                new XElement("FontFamily", text.FontFamily.ToString()), new XElement("IsItalic", text.FontStyle.Equals(FontStyles.Italic)), new XElement("IsBold", text.FontWeight.Equals(FontWeights.Bold)),
                new XElement("SourceType", (int)text.SourceType), new XElement("IsLocked", text.IsLocked));

            // An empty path writes an empty element, which the reader treats as no audio. In copy
            // mode a set path becomes a relationship id for a copy under
            // Resources\\SlideResources.
            if (string.IsNullOrEmpty(text.AudioFilePath))
            {
                xe.Add(new XElement("AudioFilePath", string.Empty));
            }
            else
            {
                if (isCopyFile)
                {
                    string id = Guid.NewGuid().ToString();
                    xe.Add(new XElement("AudioFilePath", id));
                    CopyFile(id, text.AudioFilePath, Growing.Authorware.Core.FileTypes.ResourceFile, ResourceTypes.Audio);
                }
                else
                {
                    xe.Add(new XElement("AudioFilePath", text.AudioFilePath));
                }
            }
            // Only the presence of an underline or strikethrough decoration is kept.
            // DeserializeRichTextElement rebuilds each one with a pen of width 1 in the foreground
            // brush.
            if (text.TextDecorations != null)
            {
                var isUnderline = text.TextDecorations.FirstOrDefault(p => p.Location == TextDecorationLocation.Underline);
                if (isUnderline != null)
                {
                    xe.Add(new XElement("IsUnderline", true));
                }
                else
                {
                    xe.Add(new XElement("IsUnderline", false));
                }
                var isStrikethrough = text.TextDecorations.FirstOrDefault(p => p.Location == TextDecorationLocation.Strikethrough);
                if (isStrikethrough != null)
                {
                    xe.Add(new XElement("IsStrikethrough", true));
                }
                else
                {
                    xe.Add(new XElement("IsStrikethrough", false));
                }
            }
            else
            {
                xe.Add(new XElement("IsUnderline", false), new XElement("IsStrikethrough", false));
            }
        }

        /// <summary>
        /// Writes the picture source and optional audio. In copy mode both become relationship ids,
        /// the picture going to Resources\\Materials\\Pictrues and the audio to
        /// Resources\\SlideResources. SourceType is written as 0 when IsResource is true and 1
        /// otherwise, and is read back as a SourceTypes value.
        /// </summary>
        private static void SeriealizeImageElement(ImageElement image, XElement xe, bool isCopyFile)
        {
            if (isCopyFile)
            {
                string id = Guid.NewGuid().ToString();
                xe.Add(new XElement("Source", id), new XElement("SourceType", image.IsResource ? 0 : 1));
                CopyFile(id, image.LocalFilePath, Growing.Authorware.Core.FileTypes.ElementFile, ResourceTypes.Picture);
                if (string.IsNullOrEmpty(image.AudioFilePath))
                {
                    xe.Add(new XElement("AudioFilePath", string.Empty));
                }
                else
                {
                    id = Guid.NewGuid().ToString();
                    xe.Add(new XElement("AudioFilePath", id));
                    CopyFile(id, image.AudioFilePath, Growing.Authorware.Core.FileTypes.ResourceFile, ResourceTypes.Audio);
                }
            }
            else
            {
                xe.Add(new XElement("Source", image.LocalFilePath), new XElement("SourceType", image.IsResource ? 0 : 1));
                if (string.IsNullOrEmpty(image.AudioFilePath))
                {
                    xe.Add(new XElement("AudioFilePath", string.Empty));
                }
                else
                {
                    xe.Add(new XElement("AudioFilePath", image.AudioFilePath));
                }
            }
            // ServerFilePath is written in both modes; the image readers treat a missing one as
            // empty.
            xe.Add(new XElement("ServerFilePath", image.ServerFilePath));
        }

        /// <summary>
        /// Children are nested directly as Element nodes inside the group's own Element, recursing
        /// through SerializeElement, so groups within groups nest the same way;
        /// DeserializeGroupElement reads them back with Elements("Element").
        /// </summary>
        private static void SeriealizeGroupElement(GroupElement groupElement, XElement xe, bool isCopyFile)
        {
            foreach (var element in groupElement.Content.Children.OfType<Growing.Authorware.Elements.Element>())
            {
                var elm = SerializeElement(element, isCopyFile);
                xe.Add(elm);
            }
        }
        #endregion

        #region DeSerialize

        /// <summary>
        /// Opens a package. It sets the open folder and loads Relationships.xml before reading
        /// Courseware.xml, because the Rtf id can be resolved only once the map is filled. Name,
        /// Summary and IsDrafts must be present whenever the root has children. The root is
        /// returned so the caller can read the Slides list; ID and CreateTime are not applied here.
        /// </summary>
        public static XElement DeserializePresentation(Presentation presentation, string openDir)
        {
            openRootDir = openDir;
            DeserializeRelationships();

            var root = XElement.Load(Path.Combine(openDir, "Courseware.xml"));
            if (root.HasElements)
            {
                presentation.Name = root.Element("Name").Value;
                presentation.Summary = root.Element("Summary").Value;
                presentation.IsDrafts = bool.Parse(root.Element("IsDrafts").Value);
                presentation.Rtf = DeserializeRtf(root);
            }
            return root;
        }

        /// <summary>
        /// Adds each Relationship's Id and Target to the shared map. The map is not cleared first,
        /// and when an id is already present the target stored first is kept.
        /// </summary>
        private static void DeserializeRelationships()
        {
            var root = XElement.Load(Path.Combine(openRootDir, "Relationships.xml"));
            if (root.HasElements)
            {
                foreach (var element in root.Elements("Relationship"))
                {
                    if (!relationships.ContainsKey(element.Attribute("Id").Value))
                    {
                        relationships.Add(element.Attribute("Id").Value, element.Attribute("Target").Value);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an id to its relative target, but only when that target, combined with the open
        /// folder and made absolute, still lies inside the folder. An unknown id, an empty target,
        /// a path leading outside or a path error all give an empty string. Callers combine the
        /// result with openRootDir, so an empty result yields the folder itself.
        /// </summary>
        private static string GetRelationshipTarget(string id)
        {
            string target;
            if (!relationships.TryGetValue(id, out target) || string.IsNullOrEmpty(target))
            {
                return string.Empty;
            }
            try
            {
                // An empty open folder stands for the current directory, which is also where
                // Path.Combine with an empty first part resolves.
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(openRootDir) ? "." : openRootDir);
                // The trailing separator stops a sibling folder with a longer name from matching:
                // the base "…\\pkg\\" does not prefix "…\\pkg2\\a.png", while "…\\pkg" would.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(Path.Combine(openRootDir, target));
                // For example, target "Resources\\a.png" resolves to "…\\pkg\\Resources\\a.png"
                // and is returned, while "..\\a.png" resolves beside the folder and gives an empty
                // string.
                if (fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return target;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds one slide under a new id. With isPaste the XML must hold raw paths, as written
        /// without copying; otherwise path fields hold relationship ids that are resolved against
        /// the open folder. Index, Width, Height, SlidePart and ResourceList must be present, while
        /// Background and Strokes are optional.
        /// </summary>
        public static Slide DeserializeSlide(XElement slideXML, bool isPaste)
        {
            Slide slide = new Slide(Guid.NewGuid());
            if (slideXML.Element("Background") != null)
            {
                // A BrushType other than solid or image leaves BackgroundBrush as the new Slide
                // set it.
                BrushTypes bt = (BrushTypes)int.Parse(slideXML.Element("Background").Element("BrushType").Value);
                if (bt == BrushTypes.SolidColorBrush)
                {
                    slide.BackgroundBrush = new BrushModel(DeserializeSolidColorBrush(slideXML.Element("Background").Element("SolidColorBrush").Element("Color").Value));
                }
                else if (bt == BrushTypes.ImageBrush)
                {
                    // The paste branch does not read IsScene, so it keeps the BrushModel's own
                    // value; only the branch below restores it.
                    if (isPaste)
                    {
                        slide.BackgroundBrush = new BrushModel(slideXML.Element("Background").Element("Id").Value, slideXML.Element("Background").Element("ImageBrush").Element("Source").Value,
                            slideXML.Element("Background").Element("ImageBrush").Element("ServerFilePath").Value, (Growing.Authorware.Core.SourceTypes)int.Parse(slideXML.Element("Background").Element("ImageBrush").Element("SourceType").Value));
                    }
                    else
                    {
                        var brush = new BrushModel(slideXML.Element("Background").Element("Id").Value,
                            Path.Combine(openRootDir, GetRelationshipTarget(slideXML.Element("Background").Element("ImageBrush").Element("Source").Value)), slideXML.Element("Background").Element("ImageBrush").Element("ServerFilePath").Value,
                            (Growing.Authorware.Core.SourceTypes)int.Parse(slideXML.Element("Background").Element("ImageBrush").Element("SourceType").Value));
                        brush.IsScene = bool.Parse(slideXML.Element("Background").Element("IsScene").Value);
                        slide.BackgroundBrush = brush;
                    }
                }
            }
            slide.Index = int.Parse(slideXML.Element("Index").Value);
            // Sizes are parsed with the invariant culture, which matches the culture-independent
            // number format LINQ to XML uses when writing doubles.
            var width = double.Parse(slideXML.Element("Width").Value, CultureInfo.InvariantCulture);
            var height = double.Parse(slideXML.Element("Height").Value, CultureInfo.InvariantCulture);
            slide.Width = width;
            slide.Height = height;
            DeserializeStrokes(slideXML, slide);
            // Each top-level element gets a new id before it is built, and its old id is recorded
            // so that references to it can be rewritten below.
            foreach (var item in slideXML.Element("SlidePart").Elements("Element"))
            {
                string oldId = item.Element("ID").Value;
                string newId = Guid.NewGuid().ToString();
                // When the same old id is already mapped, the map is updated to this element's
                // new id.
                mappingOldToNewIDs[oldId] = newId;
                var element = DeserializeElement(item, newId, 0, 0, isPaste);
                slide.Part.Children.Add(element);
            }
            // ParentID is rewritten only after all elements exist, so a child may refer to an
            // element that comes later in the list. Every non-empty ParentID must be a key in
            // mappingOldToNewIDs, from this load or an earlier one, because the indexer throws
            // otherwise. A GroupElement's own ParentID is left as read.
            foreach (Growing.Authorware.Elements.Element element in slide.Part.Children)
            {
                if (element is GroupElement)
                {
                    UpdateGroupParentId(element);
                }
                else
                {
                    if (!string.IsNullOrEmpty(element.ParentID))
                    {
                        element.ParentID = mappingOldToNewIDs[element.ParentID];
                    }
                }
            }
            // Resources always get a new Id and SourceType Local, whatever the XML holds.
            foreach (XElement resource in slideXML.Element("ResourceList").Elements("Resource"))
            {
                var resourceModel = new Growing.Authorware.Models.ResourceModel();
                resourceModel.Id = Guid.NewGuid().ToString();
                resourceModel.Name = resource.Element("Name").Value;
                resourceModel.SourceType = SourceTypes.Local;
                resourceModel.ResourceType = (ResourceTypes)int.Parse(resource.Element("ResourceType").Value);
                if (isPaste)
                {
                    resourceModel.Url = resource.Element("Url").Value;
                }
                else
                {
                    // A Url that is not a known relationship id, such as one whose file was
                    // missing at save time, leaves the resource's Url unset.
                    if (relationships.ContainsKey(resource.Element("Url").Value))
                    {
                        resourceModel.Url = Path.Combine(openRootDir, GetRelationshipTarget(resource.Element("Url").Value));
                    }
                }
                slide.ResourceList.Add(resourceModel);
            }

            return slide;
        }

        /// <summary>
        /// Walks a group's children depth first and rewrites each non-group child's ParentID to its
        /// new id. Nested groups are descended into, but their own ParentID is not changed.
        /// </summary>
        private static void UpdateGroupParentId(Growing.Authorware.Elements.Element el)
        {
            foreach (var element in (el as GroupElement).Content.Children.OfType<Growing.Authorware.Elements.Element>())
            {
                if (element is GroupElement)
                {
                    UpdateGroupParentId(element);
                }
                else
                {
                    if (!string.IsNullOrEmpty(element.ParentID))
                    {
                        element.ParentID = mappingOldToNewIDs[element.ParentID];
                    }
                }
            }
        }

        /// <summary>
        /// Reads the presentation text from the file named by the Rtf relationship id. A missing or
        /// empty Rtf element, an id that does not resolve to an existing file, or a read error
        /// gives an empty string.
        /// </summary>
        private static string DeserializeRtf(XElement itemXML)
        {
            try
            {
                if (itemXML.Element("Rtf") != null)
                {
                    string id = itemXML.Element("Rtf").Value;
                    if (!string.IsNullOrEmpty(id))
                    {
                        string target = Path.Combine(openRootDir, GetRelationshipTarget(id));
                        if (File.Exists(target))
                        {
                            return File.ReadAllText(target);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the slide's strokes with the ink stored in the file named by the Strokes id. A
        /// missing element, an empty id or an absent file leaves the slide's strokes untouched, and
        /// read errors are not caught here.
        /// </summary>
        private static void DeserializeStrokes(XElement itemXML, Slide slide)
        {
            if (itemXML.Element("Strokes") != null)
            {
                string id = itemXML.Element("Strokes").Value;
                if (!string.IsNullOrEmpty(id))
                {
                    string target = Path.Combine(openRootDir, GetRelationshipTarget(id));
                    if (File.Exists(target))
                    {
                        using (FileStream fs = File.OpenRead(target))
                        {
                            StrokeCollection strokes = new StrokeCollection(fs);
                            slide.Strokes = strokes;
                            fs.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one element from XML under the given id, then applies the common fields and adds
        /// offsetX and offsetY to the stored position so a pasted copy can be shifted. ElementType
        /// must be one of the five kinds handled by the switch; any other value leaves element null
        /// and the assignments below throw.
        /// </summary>
        public static Growing.Authorware.Elements.Element DeserializeElement(XElement itemXML, string id, double offsetX, double offsetY, bool isPaste)
        {
            Growing.Authorware.Elements.Element element = null;
            var width = double.Parse(itemXML.Element("Width").Value, CultureInfo.InvariantCulture);
            var height = double.Parse(itemXML.Element("Height").Value, CultureInfo.InvariantCulture);
            ElementTypes ek = (ElementTypes)int.Parse(itemXML.Element("ElementType").Value);
            switch (ek)
            {
                // Shapes are written as 0, ElementTypes.Shape.
                case ElementTypes.Shape:
                    element = DeserializeShapeElement(itemXML, id, width, height);
                    break;
                case ElementTypes.Text:
                    element = DeserializeRichTextElement(itemXML, id, width, height, isPaste);
                    break;
                case ElementTypes.Material:
                    element = DeserializeMaterial(itemXML, id, isPaste);
                    break;
                case ElementTypes.Resource:
                    element = DeserializeImageResource(itemXML, id, isPaste);
                    break;
                case ElementTypes.Group:
                    element = DeserializeGroupElement(itemXML, id, isPaste);
                    break;
            }

            // Width and Height are set again after the kind-specific readers, which for shapes and
            // text already used them to draw the geometry.
            element.Width = width;
            element.Height = height;
            element.ShowMaskLayer = bool.Parse(itemXML.Element("ShowMaskLayer").Value);
            element.ParentID = itemXML.Element("ParentID").Value;
            element.IsGroup = bool.Parse(itemXML.Element("IsGroup").Value);
            Canvas.SetLeft(element, double.Parse(itemXML.Element("Left").Value, CultureInfo.InvariantCulture) + offsetX);
            Canvas.SetTop(element, double.Parse(itemXML.Element("Top").Value, CultureInfo.InvariantCulture) + offsetY);
            Canvas.SetZIndex(element, int.Parse(itemXML.Element("zIndex").Value));
            // Any earlier RenderTransform is replaced by a RotateTransform of the stored angle,
            // which is 0 for elements saved without a rotation; scale is restored separately
            // through ScaleX and ScaleY.
            element.RenderTransform = new RotateTransform(double.Parse(itemXML.Element("RotateAngle").Value, CultureInfo.InvariantCulture));
            element.ScaleX = double.Parse(itemXML.Element("ScaleX").Value, CultureInfo.InvariantCulture);
            element.ScaleY = double.Parse(itemXML.Element("ScaleY").Value, CultureInfo.InvariantCulture);
            // XML without an IsLocked element loads as unlocked.
            element.IsLocked = itemXML.Element("IsLocked") != null ? bool.Parse(itemXML.Element("IsLocked").Value) : false;
            return element;
        }

        /// <summary>
        /// The Fill and Stroke values are the colour strings of their nested SolidColorBrush
        /// elements, because Value concatenates all descendant text. The dash array text goes
        /// through DoubleCollection.Parse with a dash offset of 0 and the path data through
        /// Geometry.Parse, and the shape is then drawn at the stored size.
        /// </summary>
        private static ShapeElement DeserializeShapeElement(XElement itemXML, string id, double width, double height)
        {
            var fill = DeserializeSolidColorBrush(itemXML.Element("Fill").Value);
            var stroke = DeserializeSolidColorBrush(itemXML.Element("Stroke").Value);
            var strokeThickness = double.Parse(itemXML.Element("StrokeThickness").Value, CultureInfo.InvariantCulture);
            Pen penStroke = new Pen(stroke, strokeThickness);
            penStroke.DashStyle = new DashStyle(DoubleCollection.Parse(itemXML.Element("StrokeDashArray").Value), 0);
            ShapeElement shape = new ShapeElement(id, fill, penStroke);
            shape.DrawShape(Geometry.Parse(itemXML.Element("Data").Value), width, height);
            return shape;
        }

        /// <summary>
        /// Restores the text box outline the same way as a shape, then the text formatting,
        /// optional audio and text.
        /// </summary>
        private static RichTextElement DeserializeRichTextElement(XElement itemXML, string id, double width, double height, bool isPaste)
        {
            var fill = DeserializeSolidColorBrush(itemXML.Element("Fill").Value);
            var stroke = DeserializeSolidColorBrush(itemXML.Element("Stroke").Value);
            var strokeThickness = double.Parse(itemXML.Element("StrokeThickness").Value, CultureInfo.InvariantCulture);
            RichTextElement textElement = new RichTextElement(id, fill, new Pen(stroke, strokeThickness));
            textElement.DrawShape(Geometry.Parse(itemXML.Element("Data").Value), width, height);
            textElement.TextAlignment = (TextAlignment)int.Parse(itemXML.Element("TextAlignment").Value);
            textElement.Foreground = DeserializeSolidColorBrush(itemXML.Element("Foreground").Value);
            textElement.FontSize = double.Parse(itemXML.Element("FontSize").Value, CultureInfo.InvariantCulture);
            textElement.FontFamily = new FontFamily(itemXML.Element("FontFamily").Value);
            textElement.FontStyle = bool.Parse(itemXML.Element("IsItalic").Value) ? FontStyles.Italic : FontStyles.Normal;
            textElement.FontWeight = bool.Parse(itemXML.Element("IsBold").Value) ? FontWeights.Bold : FontWeights.Normal;
            // A new collection is always assigned, so text with neither flag ends with an empty
            // decoration list. Each decoration's pen reuses the foreground brush restored just
            // above.
            var decorations = new TextDecorationCollection();
            if (bool.Parse(itemXML.Element("IsUnderline").Value))
            {
                TextDecoration myUnderline = new TextDecoration();
                myUnderline.Location = TextDecorationLocation.Underline;
                myUnderline.Pen = new Pen(textElement.Foreground, 1);
                myUnderline.PenOffset = 0;
                myUnderline.PenOffsetUnit = TextDecorationUnit.FontRecommended;
                myUnderline.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                decorations.Add(myUnderline);
            }
            if (bool.Parse(itemXML.Element("IsStrikethrough").Value))
            {
                TextDecoration myStrikethrough = new TextDecoration();
                myStrikethrough.Location = TextDecorationLocation.Strikethrough;
                myStrikethrough.Pen = new Pen(textElement.Foreground, 1);
                myStrikethrough.PenOffset = 0;
                myStrikethrough.PenOffsetUnit = TextDecorationUnit.FontRecommended;
                myStrikethrough.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                decorations.Add(myStrikethrough);
            }
            textElement.TextDecorations = decorations;
            // SourceType is always set to Local; the saved SourceType value is not read.
            textElement.SourceType = Growing.Authorware.Core.SourceTypes.Local;
            if (itemXML.Element("AudioFilePath") != null && !string.IsNullOrEmpty(itemXML.Element("AudioFilePath").Value))
            {
                if (isPaste)
                {
                    textElement.AudioFilePath = itemXML.Element("AudioFilePath").Value;
                }
                else
                {
                    textElement.AudioFilePath = Path.Combine(openRootDir, GetRelationshipTarget(itemXML.Element("AudioFilePath").Value));
                }
            }
            textElement.Text = itemXML.Element("Text").Value;
            return textElement;
        }

        /// <summary>
        /// Reads a material image, which keeps the ServerId from the XML and is marked IsResource
        /// false. Source and AudioFilePath are raw paths when pasting and relationship ids
        /// otherwise; an id that does not resolve gives the open folder's path.
        /// </summary>
        private static ImageElement DeserializeMaterial(XElement itemXML, string id, bool isPaste)
        {
            var element = new ImageElement(id, itemXML.Element("ServerId").Value);
            if (isPaste)
            {
                element.LocalFilePath = itemXML.Element("Source").Value;
            }
            else
            {
                element.LocalFilePath = Path.Combine(openRootDir, GetRelationshipTarget(itemXML.Element("Source").Value));
            }
            element.SourceType = (SourceTypes)int.Parse(itemXML.Element("SourceType").Value);
            element.ServerFilePath = itemXML.Element("ServerFilePath") == null ? string.Empty : itemXML.Element("ServerFilePath").Value;
            if (itemXML.Element("AudioFilePath") != null && !string.IsNullOrEmpty(itemXML.Element("AudioFilePath").Value))
            {
                if (isPaste)
                {
                    element.AudioFilePath = itemXML.Element("AudioFilePath").Value;
                }
                else
                {
                    element.AudioFilePath = Path.Combine(openRootDir, GetRelationshipTarget(itemXML.Element("AudioFilePath").Value));
                }
            }
            element.IsResource = false;
            return element;
        }

        /// <summary>
        /// Reads the same way as DeserializeMaterial, except that the element is built without a
        /// ServerId and marked IsResource true, which SeriealizeImageElement writes back as
        /// SourceType 0.
        /// </summary>
        private static ImageElement DeserializeImageResource(XElement itemXML, string id, bool isPaste)
        {
            var element = new ImageElement(id);
            if (isPaste)
            {
                element.LocalFilePath = itemXML.Element("Source").Value;
            }
            else
            {
                element.LocalFilePath = Path.Combine(openRootDir, GetRelationshipTarget(itemXML.Element("Source").Value));
            }
            element.SourceType = (SourceTypes)int.Parse(itemXML.Element("SourceType").Value);
            element.ServerFilePath = itemXML.Element("ServerFilePath") == null ? string.Empty : itemXML.Element("ServerFilePath").Value;
            if (itemXML.Element("AudioFilePath") != null && !string.IsNullOrEmpty(itemXML.Element("AudioFilePath").Value))
            {
                if (isPaste)
                {
                    element.AudioFilePath = itemXML.Element("AudioFilePath").Value;
                }
                else
                {
                    element.AudioFilePath = Path.Combine(openRootDir, GetRelationshipTarget(itemXML.Element("AudioFilePath").Value));
                }
            }
            element.IsResource = true;
            return element;
        }

        /// <summary>
        /// Rebuilds a group's nested elements. Each gets a new id, with the old one recorded in
        /// mappingOldToNewIDs before recursing, so children of nested groups are mapped too and
        /// UpdateGroupParentId can rewrite their ParentID values. Nested positions use zero
        /// offsets, so only the outer call's offset moves the group.
        /// </summary>
        private static GroupElement DeserializeGroupElement(XElement xe, string id, bool isPaste)
        {
            var groupElement = new GroupElement(id);
            foreach (var item in xe.Elements("Element"))
            {
                string oldId = item.Element("ID").Value;
                string newId = Guid.NewGuid().ToString();
                mappingOldToNewIDs[oldId] = newId;
                var element = DeserializeElement(item, newId, 0, 0, isPaste);
                groupElement.Content.Children.Add(element);
            }
            return groupElement;
        }

        #endregion

        #region Brush Serialize & Parse

        /// <summary>
        /// Writes only the colour, not the brush's opacity, in the invariant #AARRGGBB form, for
        /// example "#FFFF0000" for opaque red, which ColorConverter parses back. The brush passed
        /// in must not be null.
        /// </summary>
        private static XElement SerializeSolidColorBrush(SolidColorBrush brush)
        {
            XElement xeColorBrush = new XElement("SolidColorBrush");
            xeColorBrush.Add(new XElement("Color", brush.Color.ToString(CultureInfo.InvariantCulture)));
            return xeColorBrush;
        }

        /// <summary>
        /// Accepts any text ColorConverter understands, such as "#FFFF0000" or a named colour.
        /// Invalid text throws, and nothing here catches it.
        /// </summary>
        private static SolidColorBrush DeserializeSolidColorBrush(string colorStr)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorStr));
        }

        #endregion

        #region Clear UselessItem

        /// <summary>
        /// Deletes, depth first, every file under the folder whose name matches no relationship
        /// target's file name; folders themselves are kept, and a missing folder is ignored.
        /// </summary>
        private static void ClearUselessRessouce(string dir)
        {
            if (Directory.Exists(dir))
            {
                string[] subDir = Directory.GetDirectories(dir);
                string[] files = Directory.GetFiles(dir);
                foreach (var sub in subDir)
                {
                    ClearUselessRessouce(sub);
                }
                foreach (var item in files)
                {
                    string fileName = System.IO.Path.GetFileName(item);
                    // Because only names are matched, a file in one subfolder is kept by a target
                    // of the same name in another.
                    var target = relationships.Values.FirstOrDefault(t => System.IO.Path.GetFileName(t) == fileName);
                    if (string.IsNullOrEmpty(target))
                    {
                        File.Delete(item);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes files in the save folder's Slides directory that the new Slides list does not
        /// name. Only the last part of each File value is compared, so "Slides/Slide_0.xml" matches
        /// a file named Slide_0.xml.
        /// </summary>
        private static void ClearUselessSlide(XElement xe)
        {
            string dir = Path.Combine(saveRootDir, "Slides");
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                var slides = xe.Elements("Slide");
                foreach (var item in files)
                {
                    string fileName = System.IO.Path.GetFileName(item);
                    var target = slides.FirstOrDefault(t => System.IO.Path.GetFileName(t.Element("File").Value) == fileName);
                    if (target == null)
                    {
                        File.Delete(item);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a media file for the package without copying it. It picks a target name,
        /// records a RelationshipModel when that target is not yet in the save folder, and then
        /// maps the id to the relative target. An error before that last step is logged and leaves
        /// the id unmapped.
        /// </summary>
        private static void CopyFile(string id, string filePath, Growing.Authorware.Core.FileTypes fileType, ResourceTypes resourceType)
        {
            try
            {
                string targetName = string.Empty;
                string sourceFile = filePath;
                if (resourceType == ResourceTypes.Video)
                {
                    // Video sources are not required to exist; one that exists outside the save
                    // folder is named by the MD5 of its content. Any other keeps its own base
                    // name, so a video already in the package is not copied to a new name.
                    targetName = File.Exists(sourceFile) && !Path.GetFullPath(sourceFile).StartsWith(Path.GetFullPath(saveRootDir), StringComparison.OrdinalIgnoreCase) ? MD5EncryptHelper.GetMD5HashFromFile(sourceFile) : Path.GetFileNameWithoutExtension(sourceFile);
                }
                else
                {
                    // Non-video sources must exist; a missing one returns before the id is mapped,
                    // so the XML holds an id with no relationship.
                    sourceFile = Path.GetFullPath(sourceFile);
                    if (!File.Exists(sourceFile))
                    {
                        return;
                    }
                    // Naming by content hash makes identical files share one target; the same
                    // picture used as two slides' background maps both ids to
                    // "Resources\\Backgrounds\\<hash>.jpg".
                    targetName = MD5EncryptHelper.GetMD5HashFromFile(sourceFile);
                }
                // The extension comes from the source file, so a hash plus ".png" names a PNG
                // copy; a file type not listed leaves the bare name at the save-folder root.
                switch (fileType)
                {
                    case Growing.Authorware.Core.FileTypes.SlideBackgroundFile:
                        targetName = string.Format("Resources\\Backgrounds\\{0}{1}", targetName, Path.GetExtension(sourceFile));
                        break;
                    case Growing.Authorware.Core.FileTypes.ElementFile:
                        targetName = string.Format("Resources\\Materials\\Pictrues\\{0}{1}", targetName, Path.GetExtension(sourceFile));
                        break;
                    case Growing.Authorware.Core.FileTypes.ResourceFile:
                        targetName = string.Format("Resources\\SlideResources\\{0}{1}", targetName, Path.GetExtension(sourceFile));
                        break;
                    default:
                        break;
                }
                string targetFile = Path.Combine(saveRootDir, targetName);
                string subDir = Path.GetDirectoryName(targetFile);
                if (!Directory.Exists(subDir))
                {
                    Directory.CreateDirectory(subDir);
                }
                // A target that already exists is not queued for copying, but the mapping below is
                // still needed so the XML id resolves on open.
                if (!File.Exists(targetFile))
                {
                    relationshipList.Add(new RelationshipModel() { Id = id, SourceFile = sourceFile, TargetFile = targetFile, FileType = resourceType });
                }
                relationships.Add(id, targetName);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        #endregion
    }
}

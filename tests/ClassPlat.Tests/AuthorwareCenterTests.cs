/*
 * Checks three WPF-free parts of the courseware editor, each fed an inline input and judged by
 * what comes back. StartArguments.Parse turns the host's positional command line into named fields
 * and a start type. UnZipPath.GetTargetPath maps an archive entry name to a local path under an
 * extraction root, or null when the entry would land outside it. CoursewareConvert.BuildSlideXml
 * combines a server PageModel with the list of downloaded files into a slide XElement, whose
 * elements, nesting and resource list are read back field by field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Growing.AuthorwareCenter;
using Growing.AuthorwareCenter.Converts;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views.ImportExportViews;
using Xunit;

namespace ClassPlat.Tests
{
    /// <summary>
    /// 004 editor/player: the WPF-free rules (start arguments, import path guard, the server-model
    /// side of CoursewareConvert).
    /// </summary>
    public class AuthorwareCenterTests
    {
        [Fact]
        public void StartArguments_ReadsTheHostCommandLine()
        {
            // Twelve positional values, mapped in order: type code "1" (PlayType), courseware id,
            // host window handle, process name, teacher, account, school, class, cache folder, API
            // site, token and a trailing extra argument.
            var args = StartArguments.Parse(new[] { "1", "cw-1", "4242", "ClassPlat", "t-1", "acc", "s-1", "c-1", "/cache", "http://127.0.0.1:1", "jwt", "extra" });

            // With arguments present the run counts as started by the host; the empty case below
            // gives false.
            Assert.True(args.FromHost);
            Assert.Equal(StartArguments.PlayType, args.Type);
            Assert.Equal("cw-1", args.CoursewareId);
            Assert.Equal(4242L, args.HostWindowHandle);
            Assert.Equal("ClassPlat", args.ProcessName);
            Assert.Equal("t-1", args.TeacherId);
            Assert.Equal("acc", args.UserAccount);
            Assert.Equal("s-1", args.SchoolId);
            Assert.Equal("c-1", args.ClassId);
            Assert.Equal("/cache", args.CacheDirectory);
            Assert.Equal("http://127.0.0.1:1", args.SoftApiWebSite);
            Assert.Equal("jwt", args.Token);
            Assert.Equal("extra", args.Arg);
        }

        [Fact]
        public void StartArguments_NoArgumentsIsANewCoursewareOnItsOwn_ShortOnesAreEmpty()
        {
            // An empty array means a standalone start that creates a new courseware.
            var none = StartArguments.Parse(new string[0]);
            Assert.False(none.FromHost);
            Assert.Equal(StartArguments.NewType, none.Type);

            // Type code "0" is edit; fields not given fall back differently: 0 for the handle, an
            // empty Token, but a null Arg.
            var shortLine = StartArguments.Parse(new[] { "0", "cw-2" });
            Assert.Equal(StartArguments.EditType, shortLine.Type);
            Assert.Equal(0L, shortLine.HostWindowHandle);
            Assert.Equal(string.Empty, shortLine.Token);
            Assert.Null(shortLine.Arg);

            // An unknown numeric type code, or a first value that is not a number, is rejected
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => StartArguments.Parse(new[] { "7", "x" }));
            Assert.Throws<ArgumentException>(() => StartArguments.Parse(new[] { "edit" }));
        }

        [Fact]
        public void UnZipPath_KeepsEntriesInsideTheFolder()
        {
            // The root ends in a separator, and its folder name is built so the sibling case below
            // can share its prefix.
            string root = Path.Combine(Path.GetTempPath(), "~$lesson.ga") + Path.DirectorySeparatorChar;

            // A normal entry with forward slashes resolves to the full local path under the root.
            Assert.Equal(Path.GetFullPath(Path.Combine(root, "Slides", "Slide_0.xml")), UnZipPath.GetTargetPath(root, "Slides/Slide_0.xml"));
            // Entries that climb out with "..", directly or after a subfolder, give null rather
            // than a path.
            Assert.Null(UnZipPath.GetTargetPath(root, "../evil.txt"));
            Assert.Null(UnZipPath.GetTargetPath(root, "Slides/../../evil.txt"));
            // A sibling folder that only shares the prefix is outside too.
            Assert.Null(UnZipPath.GetTargetPath(root, "../~$lesson.ga2/x.txt"));
        }

        [Fact]
        public void BuildSlideXml_NestsGroupMembersSplitsPageFilesAndKeepsAlignmentAndLock()
        {
            var page = new PageModel
            {
                Id = "page-1",
                OrderNum = 2,
                Width = 0,
                Height = 900,
                GroupList = new List<PageGroupModel> { new PageGroupModel { Id = "g1", Width = 200, Height = 100 } },
                ShapeList = new List<PageShapeModel>
                {
                    new PageShapeModel { Id = "s1", IsGroup = 1, GroupId = "g1", Width = 40, Height = 30, FillColor = "#FFFF0000", ShapeData = "M0,0 L40,0 L40,30 Z" },
                    // Its group is missing: it stays on the page itself.
                    new PageShapeModel { Id = "s2", IsGroup = 1, GroupId = "gone", Width = 10, Height = 10 }
                },
                TextList = new List<PageTextModel> { new PageTextModel { Id = "t1", TextAlignment = 2, IsLocked = 1, Width = 80, Height = 20 } },
                MaterialList = new List<PageMaterialModel>
                {
                    new PageMaterialModel { Id = "m1", MaterialId = "lib-9", MaterialPath = "http://host/m1.png", VoicePath = "http://host/m1.mp3", Width = 100, Height = 100, ScaleX = 2 }
                },
                PageFileList = new List<PageFileModel>
                {
                    new PageFileModel { FileId = "f-img", FileType = FileObjectType.Picture, FilePath = "http://host/f.png", Width = 50, Height = 50 },
                    new PageFileModel { FileId = "f-vid", FileName = "clip", FileType = FileObjectType.Video, FilePath = "http://host/clip.mp4" }
                }
            };
            // m1 has two downloads: the material image succeeds and its voice has IsError set;
            // f-img is a page resource; the video f-vid has no download entry at all.
            var files = new List<FileDownloadModel>
            {
                new FileDownloadModel { Id = "m1", DownloadType = DownloadTypes.素材, LocalFilePath = "/c/Materials/m1.png" },
                new FileDownloadModel { Id = "m1", DownloadType = DownloadTypes.素材语音, LocalFilePath = "/c/SoundRecords/m1.mp3", IsError = true },
                new FileDownloadModel { Id = "f-img", DownloadType = DownloadTypes.资源, LocalFilePath = "/c/PageResource/f.png" }
            };

            XElement slide = CoursewareConvert.BuildSlideXml(page, files);

            // A zero width comes out as NaN, while the nonzero height 900 is written as is.
            Assert.Equal("NaN", slide.Element("Width").Value);
            Assert.Equal("900", slide.Element("Height").Value);
            var top = slide.Element("SlidePart").Elements("Element").ToList();
            // For this page the top level holds g1, the orphan s2, the text, the material and the
            // image file in that order; s1 sits inside g1 and the video is not an element.
            Assert.Equal(new[] { "g1", "s2", "t1", "m1", "f-img" }, top.Select(p => p.Element("ID").Value).ToArray());

            XElement group = top[0];
            // ElementType 2 marks the group; its one member keeps ParentID g1 and IsGroup true.
            Assert.Equal("2", group.Element("ElementType").Value);
            XElement member = group.Elements("Element").Single();
            Assert.Equal("s1", member.Element("ID").Value);
            Assert.Equal("g1", member.Element("ParentID").Value);
            Assert.Equal("true", member.Element("IsGroup").Value);

            XElement orphan = top[1];
            // The orphan loses its group link: IsGroup false and an empty ParentID.
            Assert.Equal("false", orphan.Element("IsGroup").Value);
            Assert.Equal(string.Empty, orphan.Element("ParentID").Value);
            // No outline data: the bounding rectangle.
            Assert.Equal("M0,0 L10,0 L10,10 L0,10 Z", orphan.Element("Data").Value);

            // A centred, locked text comes back centred and locked.
            Assert.Equal("2", top[2].Element("TextAlignment").Value);
            // IsLocked 1 maps to "true"; the orphan, with no lock set, gives "false".
            Assert.Equal("true", top[2].Element("IsLocked").Value);
            Assert.Equal("false", orphan.Element("IsLocked").Value);

            XElement material = top[3];
            // ElementType 1 is a material; ServerId comes from MaterialId, Source from its
            // successful download, ServerFilePath from MaterialPath.
            Assert.Equal("1", material.Element("ElementType").Value);
            Assert.Equal("lib-9", material.Element("ServerId").Value);
            Assert.Equal("/c/Materials/m1.png", material.Element("Source").Value);
            Assert.Equal("http://host/m1.png", material.Element("ServerFilePath").Value);
            // The voice download has IsError set, so no audio path is written although VoicePath
            // is set.
            Assert.Equal(string.Empty, material.Element("AudioFilePath").Value);
            // ScaleX 2 is kept, and the ScaleY not set in the model comes out as 1.
            Assert.Equal("2", material.Element("ScaleX").Value);
            Assert.Equal("1", material.Element("ScaleY").Value);

            // The image page file is ElementType 3 and takes its Source from the resource
            // download's local path.
            Assert.Equal("3", top[4].Element("ElementType").Value);
            Assert.Equal("/c/PageResource/f.png", top[4].Element("Source").Value);

            // The video is a resource of the strip and plays from the server.
            XElement resource = slide.Element("ResourceList").Elements("Resource").Single();
            // Name comes from the page file's FileName, and this video gets ResourceType 0.
            Assert.Equal("clip", resource.Element("Name").Value);
            Assert.Equal("0", resource.Element("ResourceType").Value);
            Assert.Equal("http://host/clip.mp4", resource.Element("Url").Value);
        }
    }
}

/*
 * Holds a presentation as an ordered list of Slide objects plus one current slide, and exposes WPF
 * commands that edit them: slide create, insert, cut, copy, paste, delete and reorder; text and
 * shape formatting; flip, lock, group and ungroup; z-order; alignment and distribution; resources,
 * audio and ink. Most element edits follow one pattern. They read the current slide's
 * SelectionService.CurrentSelection and build an undo command holding each old and new value. They
 * apply the change and hand the list to that slide's GrowingCommandFactory. Each slide carries a
 * 1-based Index kept equal to its position in Slides plus one, so insert, delete, move and
 * drag-drop code renumbers neighbours alongside moving the collection item. Slides and elements
 * travel through the clipboard as XML under the Xaml data format, and selection events from slides
 * are funnelled through OnSelectElementChanged, which also refreshes IsLocked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Growing.Authorware.Slides;
using System.Windows.Ink;
using Growing.Authorware.Core;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections;
using System.Windows;
using Growing.Authorware.Elements;
using Growing.Authorware.Helpers;
using Microsoft.Win32;
using System.Windows.Controls;
using Growing.Authorware.Commands;
using Growing.Authorware.Models;
using GongSolutions.Wpf.DragDrop;
using Growing.AuthorwareCore.Helpers;
using Growing.Authorware;
using Growing.AuthorwareCore;

namespace Growing.Authorware
{
    /// <summary>
    /// 演示文稿类
    /// </summary>
    public class Presentation : ViewModelBase, IDropTarget
    {
        #region 图片文件筛选
        /// <summary>
        /// Dialog filters use the OpenFileDialog form "description|patterns": the text before the
        /// bar is shown to the user and the semicolon-separated patterns after it pick the files.
        /// ImageFilter serves only the local background picker; the picture-resource dialog builds
        /// its own inline filter, so editing this field does not change that dialog.
        /// </summary>
        private string ImageFilter = "图片文件(*.jpg;*.png;*.bmp;*.jpeg)|*.jpg;*.png;*.bmp;*.jpeg";
        //视频文件
        private string VideoFilter = "视频文件(*.avi;*.mpg;*.3gp;*.mov;*.mp4;*.wmv)|*.avi;*.mpg;*.3gp;*.mov;*.mp4;*.wmv";
        //音频文件
        private string SoundFilter = "音频文件(*.mp3;*.wav;*.MIDI)|*.mp3;*.wav;*.MIDI";
        //flash文件
        private string FlashFilter = "flash文件(*.swf)|*.swf";

        #endregion
        #region 菜单
        /// <summary>
        /// 新页命令
        /// </summary>
        public ICommand NewSlide
        {
            // Each read of a command property in this class builds a new RelayCommand, so no
            // command object or state is kept between reads. NewSlide passes no CanExecute
            // delegate, so it stays enabled even before any slide exists.
            get
            {
                return new RelayCommand(() =>
                {
                    // CreateNewSlide appends the slide at the end of Slides, makes it current and
                    // then raises NewSlideComplated.
                    CreateNewSlide();
                });
            }
        }
        /// <summary>
        /// 插入新页
        /// </summary>
        public ICommand InsertSlideCommand
        {
            get
            {
                // The generic form receives the command parameter from the binding, but the lambda
                // ignores it.
                return new RelayCommand<object>(x =>
                {
                    // InsertNewSlide places the new slide directly after the current one, or
                    // appends it when no slide is current.
                    InsertNewSlide();
                });
            }
        }
        /// <summary>
        /// 剪切页
        /// </summary>
        public ICommand CutSlideCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Copy has to run first: DeleteSlide moves CurrentSlide to a neighbour, so
                    // swapping these two calls would put the neighbour, not the removed slide, on
                    // the clipboard. CopySlide leaves CurrentSlide unchanged, so both calls see
                    // the same slide.
                    CopySlide(CurrentSlide);
                    DeleteSlide(CurrentSlide);
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 复制
        /// </summary>
        public ICommand CopySlideCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CopySlide(CurrentSlide);
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 粘贴页
        /// </summary>
        public ICommand PasteSlideCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // PasteSlide inserts the clipboard slide after the current one; the command
                    // stays disabled unless PasteSlide_Enabled finds slide XML on the clipboard.
                    PasteSlide();
                }, PasteSlide_Enabled);
            }
        }
        /// <summary>
        /// 粘贴页可用性
        /// </summary>
        /// <returns></returns>
        private bool PasteSlide_Enabled()
        {
            bool result = false;
            // The clipboard is read and parsed on each CanExecute query. A missing, empty or
            // malformed payload yields null and the command is disabled. Element copies written by
            // CopyElement have a root named Root, so they never enable slide paste.
            XElement pageXML = LoadSerializedDataFromClipBoard();
            if (pageXML == null)
            {
                result = false;
            }
            else if (pageXML.Name == "Slide")
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// 删除页
        /// </summary>
        public ICommand DeleteSlideCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // DeleteSlide first chooses the next current slide, renumbering the slides
                    // after the deleted one, and only then removes it from Slides.
                    DeleteSlide(CurrentSlide);
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 撤销操作
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The field is used without a null check; the CanExecute lambda below returns
                    // false when currentSlide is null, so this action only runs with a slide
                    // present. Undo goes through the current slide's own GrowingCommandFactory.
                    currentSlide.GrowingCommandFactory.Undo();
                }, () => currentSlide?.GrowingCommandFactory.CanUndo ?? false);
            }
        }

        /// <summary>
        /// 重做上次撤销的操作
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    currentSlide.GrowingCommandFactory.Redo();
                }, () => currentSlide?.GrowingCommandFactory.CanRedo ?? false);
            }
        }

        /// <summary>
        /// Restore is gated by the same CanUndo condition as UndoCommand; what Restore actually
        /// does is decided inside GrowingCommandFactory.
        /// </summary>
        public ICommand RestoreCommand { get { return new RelayCommand(() => { currentSlide.GrowingCommandFactory.Restore(); }, () => currentSlide?.GrowingCommandFactory.CanUndo ?? false); } }
        /// <summary>
        /// Returns false instead of throwing when no slide is current, matching the CanExecute
        /// delegates of UndoCommand and RedoCommand.
        /// </summary>
        public bool CanUndo()
        {
            return currentSlide?.GrowingCommandFactory.CanUndo ?? false;
        }

        /// <summary>
        /// Same null handling as CanUndo, reading the factory's CanRedo flag.
        /// </summary>
        public bool CanRedo()
        {
            return currentSlide?.GrowingCommandFactory.CanRedo ?? false;
        }
        /// <summary>
        /// 上移一项
        /// </summary>
        public ICommand MoveToPreviousCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Index is a 1-based number kept equal to position plus one, so moving up
                    // swaps Index values with the slide above before moving the item. Example:
                    // current slide at position 2 with Index 3 becomes Index 2, the slide at
                    // position 1 goes from 2 to 3, and Move(2, 1) makes positions match again.
                    int index = Slides.IndexOf(CurrentSlide);
                    if (index > 0)
                    {
                        CurrentSlide.Index--;
                        Slides[index - 1].Index++;
                        this.Slides.Move(index, index - 1);
                    }
                }, CanMoveToPrevious);
            }
        }

        /// <summary>
        /// Disabled with no current slide or when the current slide is already first;
        /// MoveToTopCommand reuses this test because it has the same precondition.
        /// </summary>
        private bool CanMoveToPrevious()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            else
            {
                return Slides.IndexOf(CurrentSlide) > 0;
            }
        }
        /// <summary>
        /// 下移一项
        /// </summary>
        public ICommand MoveToNextCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Mirror of the upward move: the current slide gains one Index and the slide
                    // below loses one before Move swaps their positions. The index < Count - 1
                    // test repeats the CanExecute guard.
                    int index = Slides.IndexOf(CurrentSlide);
                    if (index < Slides.Count - 1)
                    {
                        CurrentSlide.Index++;
                        Slides[index + 1].Index--;
                        Slides.Move(index, index + 1);
                    }
                }, CanMoveToNext);
            }
        }

        /// <summary>
        /// Disabled with no current slide or when it is already last; MoveToBottomCommand shares
        /// this test.
        /// </summary>
        private bool CanMoveToNext()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            else
            {
                return Slides.IndexOf(CurrentSlide) < Slides.Count - 1;
            }
        }
        /// <summary>
        /// 移至顶端
        /// </summary>
        public ICommand MoveToTopCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    int index = Slides.IndexOf(CurrentSlide);
                    if (index > 0)
                    {
                        // Each slide in front of the current one moves down a place, so its Index
                        // grows by one. ToList materializes the matches before ForEach changes
                        // them, and CurrentSlide.Index is only overwritten afterwards, so the
                        // filter sees the original value. Example: four slides, current Index 3 at
                        // position 2: Indexes 1 and 2 become 2 and 3, the current slide becomes 1,
                        // and Move(2, 0) brings it to the front.
                        this.Slides.Where(s => s.Index < CurrentSlide.Index).ToList().ForEach(s => { s.Index++; });
                        CurrentSlide.Index = 1;
                        this.Slides.Move(index, 0);
                    }
                }, CanMoveToPrevious);
            }
        }
        /// <summary>
        /// 移至底端
        /// </summary>
        public ICommand MoveToBottomCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    int index = Slides.IndexOf(CurrentSlide);
                    if (index < this.Slides.Count - 1)
                    {
                        // Slides after the current one each step up a place, so their Index drops
                        // by one, and the current slide takes Count, the last 1-based number.
                        // Example: four slides, current Index 2 at position 1: Indexes 3 and 4
                        // become 2 and 3, the current slide becomes 4, and Move(1, 3) puts it
                        // last.
                        this.Slides.Where(s => s.Index > CurrentSlide.Index).ToList().ForEach(s => { s.Index--; });
                        CurrentSlide.Index = this.Slides.Count;
                        this.Slides.Move(index, this.Slides.Count - 1);
                    }
                }, CanMoveToNext);
            }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public ICommand Print
        {
            // The selection is cleared before printing so the visual is printed without selected
            // items; the slide's Part element goes to PrintVisual under a fixed job description.
            // No CanExecute delegate is given, so a current slide must exist when this runs.
            get { return new RelayCommand(() => { CurrentSlide.Part.SelectionService.ClearSelection(); PrintDialog pd = new PrintDialog(); if (pd.ShowDialog() == true) { pd.PrintVisual(CurrentSlide.Part, "在成长课件"); } }); }
        }
        /// <summary>
        /// 复制选中的图形对象
        /// </summary>
        public ICommand Copy
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Serializes the selected elements to the clipboard; enabled while anything at
                    // all is selected.
                    CopyElement();
                }, HasSelectedElement);
            }
        }
        /// <summary>
        /// 粘贴图形对象
        /// </summary>
        public ICommand PasteElementCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Paste_Enabled checks that the clipboard holds element XML with a Root
                    // element before PasteElement runs.
                    PasteElement();
                }, Paste_Enabled);
            }
        }
        /// <summary>
        /// 删除选中的图形对象
        /// </summary>
        public ICommand Delete
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Removes the selected elements from the slide, records removal commands for
                    // undo and then renumbers z-order.
                    DeleteCurrentSelection();
                }, HasSelectedElement);
            }
        }
        /// <summary>
        /// 组合
        /// </summary>
        public ICommand Group
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only elements not already flagged IsGroup are taken, sorted by ascending
                    // ZIndex, so the list passed to Group and stored in the undo command keeps the
                    // original stacking order.
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => !item.IsGroup).OrderBy(item => Panel.GetZIndex(item)).ToList();
                    GroupElement groupElement = CurrentSlide.Group(null, elements);
                    // The grouping is applied first and then recorded as a single
                    // ElementGroupCommand holding the new group and its former members.
                    CurrentSlide.GrowingCommandFactory.Enqueue(new ElementGroupCommand(CurrentSlide, groupElement, elements.ToList()));
                }, Group_Enabled);
            }
        }
        /// <summary>
        /// 取消组合
        /// </summary>
        public ICommand Ungroup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Selected groups are processed in ascending ZIndex order; each UnGroup call
                    // returns the members it released, and those go into that group's own
                    // ElementUnGroupCommand.
                    GroupElement[] groups = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<GroupElement>().OrderBy(item => Panel.GetZIndex(item)).ToArray();
                    List<IGrowingCommand> commands = new List<IGrowingCommand>();
                    foreach (GroupElement groupElement in groups)
                    {
                        IEnumerable<Element> members = CurrentSlide.UnGroup(groupElement);
                        ElementUnGroupCommand command = new ElementUnGroupCommand(CurrentSlide, groupElement, members.ToList());
                        commands.Add(command);
                    }
                    // All per-group commands are handed to the factory in one Enqueue call rather
                    // than one call per group.
                    CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                }, Ungroup_Enabled);
            }
        }
        /// <summary>
        /// 取消组合的可用性
        /// </summary>
        /// <returns></returns>
        private bool Ungroup_Enabled()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            // Enabled when at least one GroupElement is selected; ordinary elements in the same
            // selection do not matter.
            return CurrentSlide.Part.SelectionService.CurrentSelection.OfType<GroupElement>().Select(item => item).Count() > 0;
        }
        /// <summary>
        /// 全选
        /// </summary>
        public ICommand SelectAllCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // No CanExecute delegate is given, yet SelectAll dereferences CurrentSlide, so
                    // a current slide must exist.
                    SelectAll();
                });
            }
        }
        /// <summary>
        /// 选择本地背景
        /// </summary>
        public ICommand SelectLocalBackground
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = ImageFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        try
                        {
                            // The brush is assigned straight to BackgroundBrush without an undo
                            // command, unlike SetSlideBackground. If the new model's Id differs
                            // from CommonBackground's, this slide stops following later
                            // common-background changes.
                            this.CurrentSlide.BackgroundBrush = new BrushModel("Local", openFileDialog.FileName, string.Empty, SourceTypes.Local);
                        }
                        catch (Exception ex)
                        {
                            // A failure while building the brush model is logged and the slide
                            // keeps its previous background.
                            LogHelper.Error(ex);
                        }
                    }
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 将当前页设置为背景
        /// </summary>
        public ICommand SetAllSlideBackground
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Passes the current slide's brush to SetCommonBackground, which records undo
                    // commands on each slide still using the common background and then replaces
                    // it everywhere it is used.
                    SetCommonBackground(this.CurrentSlide.BackgroundBrush);
                }, HasCurrentSlide);
            }
        }
        #endregion
        #region 格式菜单

        /// <summary>
        /// 改变字体加粗
        /// </summary>
        public ICommand ChangeFontWeightCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // Convert.ToBoolean turns a bool or a "True"/"False" string parameter into the
                    // flag; a null parameter gives false, while any other string throws
                    // FormatException.
                    bool isBold = Convert.ToBoolean(o);
                    ChangeFontWeight(isBold);
                }, (o) => Font_Enabled());
            }
        }
        /// <summary>
        /// 字体设置的可用性
        /// </summary>
        /// <returns></returns>
        private bool Font_Enabled()
        {
            // Text formatting commands are enabled only when the current slide's selection holds
            // at least one RichTextElement; the change methods skip every other selected element.
            if (CurrentSlide == null)
            {
                return false;
            }
            if (CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>().Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 改变页面选中的字体样式
        /// </summary>
        public ICommand ChangeFontStyleCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // Same parameter conversion as the bold command: true sets italic, false
                    // returns to the normal style.
                    bool isItalic = Convert.ToBoolean(o);
                    ChangeFontStyle(isItalic);
                }, (o) => Font_Enabled());
            }
        }
        /// <summary>
        /// 改变页面选中字体的下划线
        /// </summary>
        public ICommand ChangeUnderlineCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    bool isUnderline = Convert.ToBoolean(o);
                    // true adds an underline decoration and false strips underline decorations;
                    // the details live in ChangeUnderline.
                    ChangeUnderline(isUnderline);
                }, (o) => Font_Enabled());
            }
        }
        /// <summary>
        /// 改变页面选中字体的中间划线
        /// </summary>
        public ICommand ChangeStrikethroughCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    bool isStrikethrough = Convert.ToBoolean(o);
                    // true adds a strikethrough decoration and false removes only strikethrough
                    // decorations, leaving others in place.
                    ChangeStrikethrough(isStrikethrough);
                }, (o) => Font_Enabled());
            }
        }
        /// <summary>
        /// 文本左侧对齐
        /// </summary>
        public ICommand ChangeLeftAlignCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // A checked toggle sets left alignment; unchecking falls back to Justify
                    // rather than to the alignment held before, so the three alignment commands
                    // share Justify as their off state.
                    if (Convert.ToBoolean(o))
                    {
                        ChangeTextAlign(TextAlignment.Left);
                    }
                    else
                    {
                        ChangeTextAlign(TextAlignment.Justify);
                    }

                }, (o) => Font_Enabled());
            }
        }
        /// <summary>
        /// 文本居中
        /// </summary>
        public ICommand ChangeCenterAlignCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // Checked gives Center; unchecked gives Justify, the same off value as the
                    // left and right commands.
                    if (Convert.ToBoolean(o))
                    {
                        ChangeTextAlign(TextAlignment.Center);
                    }
                    else
                    {
                        ChangeTextAlign(TextAlignment.Justify);
                    }
                }, (o) => Font_Enabled());

            }
        }
        /// <summary>
        /// 文本右侧对齐
        /// </summary>
        public ICommand ChangeRightAlignCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // Checked gives Right; unchecked gives Justify.
                    if (Convert.ToBoolean(o))
                    {
                        ChangeTextAlign(TextAlignment.Right);
                    }
                    else
                    {
                        ChangeTextAlign(TextAlignment.Justify);
                    }
                }, (o) => Font_Enabled());
            }
        }
        #endregion
        #region 插入资源命令


        /// <summary>
        /// 插入图片资源
        /// </summary>
        public ICommand InsertPictureResourceCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    // This dialog builds its own inline picture filter instead of using
                    // ImageFilter, listing the same four extensions in a different order.
                    openFileDialog.Filter = "图片 (*.png;*.jpg;*.bmp;*.jpeg)|*.png;*.jpg;*.bmp;*.jpeg";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // The chosen path is added to the current slide as a local picture
                        // resource; cancelling the dialog adds nothing.
                        InsertPictureResource(openFileDialog.FileName);
                    }
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 插入视频资源
        /// </summary>
        public ICommand InsertVideoResourceCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = VideoFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // The video, flash and audio dialogs follow the same shape: filter field,
                        // dialog, and on OK a local resource of the matching ResourceTypes value.
                        InsertVideoResource(openFileDialog.FileName);
                    }
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 插入flash资源
        /// </summary>
        public ICommand InsertFlashResourceCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = FlashFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        InsertFlashResource(openFileDialog.FileName);
                    }
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 插入音乐资源
        /// </summary>
        public ICommand InsertAudioResourceCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = SoundFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // Audio uses SoundFilter and is stored as ResourceTypes.Audio with a local
                        // source.
                        InsertMusicResource(openFileDialog.FileName);
                    }
                }, HasCurrentSlide);
            }
        }

        #endregion
        #region 工具栏命令
        /// <summary>
        /// Ordered slide list; a slide at position p carries Index p + 1, and the insert, delete,
        /// move and drop code adjusts Index alongside the position to keep that pairing.
        /// </summary>
        private ObservableCollection<Slide> slides = new ObservableCollection<Slide>();
        /// <summary>
        /// Shared background: a slide whose BackgroundBrush Id equals this model's Id is treated as
        /// following the common background. New slides receive this very instance.
        /// </summary>
        private BrushModel commonBackground = new BrushModel();
        private Guid id;
        /// <summary>
        /// Backing field of CurrentSlide; Undo, Redo and the undo-related commands read it directly
        /// instead of through the property.
        /// </summary>
        private Slide currentSlide;

        /// <summary>
        /// 设置演示模式
        /// </summary>
        public ICommand SetModeCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // The parameter must carry a PresentationMode value; the Mode setter then
                    // pushes it into each slide's ink mode.
                    this.Mode = (PresentationMode)o;
                });
            }
        }
        /// <summary>
        /// 清除涂鸦
        /// </summary>
        public ICommand ClearStrokeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // No CanExecute delegate is given, so a current slide must exist; ink strokes
                    // are cleared here without an undo record.
                    CurrentSlide.ClearStroke();
                });
            }
        }

        /// <summary>
        /// 显示遮罩层
        /// </summary>
        public ICommand ShowMaskLayerCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                    {
                        // One ElementMaskLayerCommand per selected element is recorded and the
                        // flag is set to true, then the list is enqueued once after the loop.
                        List<IGrowingCommand> commands = new List<IGrowingCommand>();
                        foreach (Element el in CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>())
                        {
                            commands.Add(new ElementMaskLayerCommand(el, false, true));
                            el.ShowMaskLayer = true;
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }, (o) => HasSelectedElement());
            }
        }
        /// <summary>
        /// 插入音频
        /// </summary>
        public ICommand InsertElementAudioCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // The parameter is the target element. Only RichTextElement and ImageElement
                    // take an audio file; for any other type, or when the dialog is cancelled,
                    // nothing changes. No undo command is recorded.
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = SoundFilter;
                    if (openFileDialog.ShowDialog() == true)
                    {
                        if (o is RichTextElement)
                        {
                            (o as RichTextElement).AudioFilePath = openFileDialog.FileName;
                            (o as RichTextElement).SourceType = Core.SourceTypes.Local;
                            return;
                        }
                        if (o is ImageElement)
                        {
                            (o as ImageElement).AudioFilePath = openFileDialog.FileName;
                            (o as ImageElement).SourceType = Core.SourceTypes.Local;
                            return;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 录制音频
        /// </summary>
        public ICommand SoundRecordCommand
        {
            get
            {
                return new RelayCommand<object>((o) =>
                {
                    // The command parameter must be an Element; recordings are written to a
                    // SoundRecords folder under ConfigBase.CacheRootDirectory, created on first
                    // use.
                    Element el = o as Element;
                    string soundsPath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords");
                    if (!Directory.Exists(soundsPath))
                    {
                        Directory.CreateDirectory(soundsPath);
                    }
                    // Playback on the element is stopped before the recorder window opens.
                    el.StopAudio();
                    // File names come from the current time formatted yyyyMMddHHmmss with a .wav
                    // extension, so names sort by recording time down to the second.
                    string soundFilePath = Path.Combine(soundsPath, DateTime.Now.ToString("yyyyMMddHHmmss") + ".wav");
                    SoundRecorderWindow recordwindow = new SoundRecorderWindow(soundFilePath);
                    // Owning the recorder by the element's window keeps the modal dialog tied to
                    // the editor window.
                    recordwindow.Owner = Window.GetWindow(el);
                    bool? isRecord = recordwindow.ShowDialog();
                    // Only a true dialog result attaches the file; false or null leaves the
                    // element's audio as it was. As with inserted audio, only rich-text and image
                    // elements accept it.
                    if (isRecord == true)
                    {
                        if (el is RichTextElement)
                        {
                            ((RichTextElement)el).AudioFilePath = soundFilePath;
                            ((RichTextElement)el).SourceType = Core.SourceTypes.Local;
                            return;
                        }
                        if (el is ImageElement)
                        {
                            ((ImageElement)el).AudioFilePath = soundFilePath;
                            ((ImageElement)el).SourceType = Core.SourceTypes.Local;
                            return;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 清除音频
        /// </summary>
        public ICommand ClearAudioCommand
        {
            get
            {
                // The parameter is cast to Element with as and its audio cleared; no undo command
                // is recorded.
                return new RelayCommand<object>((o) =>
                {
                    (o as Element).ClearAudio();
                });
            }
        }
        #endregion
        #region PPT 
        /// <summary>
        /// 导入PPT命令
        /// </summary>
        public ICommand ImportPPTComand
        {
            get
            {
                return new RelayCommand(() =>
                 {
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {
                        Filter = "PPT文件(*.pptx;*.ppt)|*.pptx;*.ppt"
                    };
                    openFileDialog.ShowDialog();
                 });

            }
        }
        /// <summary>
        /// 导出PPT命令
        /// </summary>
        public ICommand ExportPPTComand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        Filter = "PPTX文件(*.pptx)|*.pptx|PPT文件(*.ppt)|*.ppt",
                        FileName = this.Name
                    };
                    saveFileDialog.ShowDialog();
                });
            }
        }
        #endregion
        #region 图形格式菜单命令
        /// <summary>
        /// 水平翻转
        /// </summary>
        public ICommand FlipHorizintalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<IGrowingCommand> commands = new List<IGrowingCommand>();
                    foreach (Element el in CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>())
                    {
                        // Negating ScaleX mirrors the element; the command records old and new
                        // values, so running the flip twice returns to the start, for example 1 to
                        // -1 and back to 1.
                        commands.Add(new ElementScaleXChangedCommand(el, el.ScaleX, -el.ScaleX));
                        el.ScaleX = -el.ScaleX;
                    }
                    CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                }, () => HasSelectedElement());
            }
        }
        /// <summary>
        /// 垂直翻转
        /// </summary>
        public ICommand FlipVerticalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Vertical counterpart: ScaleY is negated for each selected element and each
                    // change is recorded before the batch is enqueued.
                    List<IGrowingCommand> commands = new List<IGrowingCommand>();
                    foreach (Element el in CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>())
                    {
                        commands.Add(new ElementScaleYChangedCommand(el, el.ScaleY, -el.ScaleY));
                        el.ScaleY = -el.ScaleY;
                    }
                    CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                }, () => HasSelectedElement());
            }
        }
        /// <summary>
        /// 锁定命令
        /// </summary>
        public ICommand LockedCommand
        {
            get
            {
                return new RelayCommand<object>((object o) =>
                {
                    // The command copies the current IsLocked value, set by the bound toggle, onto
                    // each selected element instead of toggling each element on its own; no undo
                    // command is recorded.
                    var allSelectItem = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>();
                    if (allSelectItem.Count() > 0)
                    {
                        foreach (var p in allSelectItem)
                        {
                            p.IsLocked = IsLocked;
                        }
                    }
                }, (o) => HasSelectedElement());
            }
        }
        #endregion
        #region 属性
        /// <summary>
        /// Lock state shown by the menu; OnSelectElementChanged sets it from each new non-empty
        /// selection.
        /// </summary>
        private bool isLocked;
        /// <summary>
        /// 锁定状态
        /// </summary>
        public bool IsLocked
        {
            get { return isLocked; }
            // After notifying, the setter rewrites LockedHeader with one of two fixed labels, so
            // the menu header stays in step with the lock state.
            set { isLocked = value; base.RaisePropertyChanged("IsLocked");
                if (IsLocked)
                    {
                    LockedHeader = "解锁";
                    }
                else
                {
                    LockedHeader = "锁定";
                }
            }
        }
        /// <summary>
        /// Menu header text; in this class only the IsLocked setter writes it.
        /// </summary>
        private string lockedHeader;
        /// <summary>
        /// 锁定标头
        /// </summary>
        public string LockedHeader
        {
            get { return lockedHeader; }
            set { lockedHeader = value;base.RaisePropertyChanged("LockedHeader"); }
        }
        /// <summary>
        /// Identity of the presentation; Clone copies it, so a clone shares the same ID. No change
        /// notification is raised.
        /// </summary>
        public Guid ID
        {
            get { return id; }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// 当前页
        /// </summary>
        public Slide CurrentSlide
        {
            get { return currentSlide; }
            set
            {
                // Null is ignored, so this setter can replace the current slide but never clear
                // it.
                if (value != null)
                {
                    // BeforeSelectedSlide fires only when a slide was already current, and before
                    // the field changes, so handlers still see the outgoing slide through
                    // CurrentSlide. It also fires when the same slide is assigned again.
                    if (currentSlide != null)
                    {
                        OnBeforeSelectedSlide();
                    }
                    currentSlide = value;
                    RaisePropertyChanged("CurrentSlide");
                }
            }
        }
        /// <summary>
        /// 页面集合
        /// </summary>
        public ObservableCollection<Slide> Slides
        {
            get { return slides; }
            // Replacing the collection raises no change notification and subscribes no slide
            // events; keeping Index in step with positions is left to whoever assigns it.
            set { slides = value; }
        }

        /// <summary>
        /// 背景
        /// </summary>
        public BrushModel CommonBackground
        {
            get { return commonBackground; }
            set
            {
                // Slides are matched against the old model's Id before the field is overwritten;
                // assigning first would compare against the new Id and miss the slides that
                // followed the old background. Slides with their own background keep it.
                foreach (Slide slide in slides)
                {
                    if (slide.BackgroundBrush.Id == commonBackground.Id)
                    {
                        slide.BackgroundBrush = value;
                    }
                }
                commonBackground = value;
                RaisePropertyChanged("CommonBackground");
            }
        }
        /// <summary>
        /// 课件演示模式
        /// </summary>
        private PresentationMode mode;

        /// <summary>
        /// Setting Mode pushes it to each existing slide; slides created later get it in
        /// CreateNewSlide and InsertNewSlide. No change notification is raised.
        /// </summary>
        public PresentationMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                foreach (Slide item in this.Slides)
                {
                    item.SetInkMode(mode);
                }
            }
        }
        private string name;
        /// <summary>
        /// 演示文稿名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }
        /// <summary>
        /// Summary, IsDrafts, Rtf, CoverPath, AuthorId and SeriesId are plain fields without change
        /// notification; of these, Clone copies only Summary and Rtf.
        /// </summary>
        private string summary;
        /// <summary>
        /// 演示文稿描述
        /// </summary>
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }
        private bool isDrafts;
        /// <summary>
        /// 演示文稿是否是草稿
        /// </summary>
        public bool IsDrafts
        {
            get { return isDrafts; }
            set { isDrafts = value; }
        }
        private string rtf;
        public string Rtf
        {
            get { return rtf; }
            set { rtf = value; }
        }
        private string coverPath = string.Empty;
        public string CoverPath
        {
            get { return coverPath; }
            set { coverPath = value; }
        }
        private string authorId;
        /// <summary>
        /// 作者
        /// </summary>
        public string AuthorId
        {
            get { return authorId; }
            set { authorId = value; }
        }
        private string seriesId;
        /// <summary>
        /// 系列
        /// </summary>
        public string SeriesId
        {
            get { return seriesId; }
            set { seriesId = value; }
        }
        #endregion
        #region 事件
        /// <summary>
        /// 选中图形对象改变事件
        /// </summary>
        public event SelectElementChangedHandler SelectElementChanged;
        /// <summary>
        /// 选中图形对象改变处理方法
        /// </summary>
        /// <param name="sender">事件发起者</param>
        /// <param name="el">被选中的图形对象</param>
        public void OnSelectElementChanged(object sender, IEnumerable<Element> el)
        {
            // IsLocked becomes true only when every selected element is locked; with one locked
            // and one unlocked element it is false. An empty selection leaves IsLocked as it was.
            if (el.Count() > 0)
            {
                this.IsLocked = el.All(p => p.IsLocked == true);
            }
            // The event is raised for empty selections too, after IsLocked has been updated.
            if (SelectElementChanged != null)
            {
                SelectElementChanged(sender, el);
            }
        }
        public delegate void SelectElementChangedHandler(object sender, IEnumerable<Element> el);
        /// <summary>
        /// 新建页成功事件
        /// </summary>
        public event NewSlideComplatedHandler NewSlideComplated;
        /// <summary>
        /// 当操作页成功后触发的事件处理方法
        /// </summary>
        public void OnNewSlideComplated()
        {
            // Raised by CreateNewSlide once the new slide is current; InsertNewSlide and
            // PasteSlide do not raise it.
            if (NewSlideComplated != null)
            {
                NewSlideComplated(this);
            }
        }
        public delegate void NewSlideComplatedHandler(object sender);
        /// <summary>
        /// 选择页前操作事件
        /// </summary>
        public event EventHandler BeforeSelectedSlide;
        public void OnBeforeSelectedSlide()
        {
            if (BeforeSelectedSlide != null)
            {
                // Handlers receive null instead of EventArgs.Empty, so they must not dereference
                // the argument.
                BeforeSelectedSlide(this, null);
            }
        }
        /// <summary>
        /// 播放图片资源事件，当再浏览或演示模式下遇到图片资源，将播放此图片
        /// </summary>
        public event PlayImageResourceHandler PlayImageResource;
        /// <summary>
        /// 播放图片资源事件处理程序
        /// </summary>
        /// <param name="sender">事件触发方</param>
        /// <param name="el">播放元素</param>
        public void OnPlayImageResource(object sender, Element el)
        {
            // Forwarded from slides that have PlayImageResource wired to this presentation: pasted
            // slides and the slides of a clone.
            if (PlayImageResource != null)
            {
                PlayImageResource(sender, el);
            }
        }
        public delegate void PlayImageResourceHandler(object sender, Element el);

        #endregion
        #region 构造函数/构造方法
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="guid"></param>
        public Presentation(Guid guid)
        {
            // The Guid passed in becomes the identity; the parameterless constructor supplies a
            // new one.
            ID = guid;
            // The default name joins a fixed prefix to the current time formatted to the minute as
            // yyyyMMddHHmm.
            Name = string.Format("未命名-{0}", DateTime.Now.ToString("yyyyMMddHHmm"));
        }
        /// <summary>
        ///  构造函数
        /// </summary>
        public Presentation() : this(Guid.NewGuid())
        {
        }
        /// <summary>
        /// 创建新页面
        /// </summary>
        public void CreateNewSlide()
        {
            // Selection on the outgoing slide is cleared first, so it does not stay selected when
            // the editor switches slides.
            if (CurrentSlide != null)
            {
                CurrentSlide.Part.SelectionService.ClearSelection();
            }
            Slide slide = new Slide();
            // The presentation subscribes to the slide's selection changes so
            // OnSelectElementChanged can update IsLocked and forward the event.
            slide.SelectElementChanged += new Slide.SelectElementChangedHandler(slide_SelectElementChanged);
            // The new slide is appended at the end, so it takes Count + 1 as its 1-based Index,
            // read before Add.
            slide.Index = this.Slides.Count + 1;
            // The slide gets the shared commonBackground instance, so CommonBackground and
            // SetCommonBackground treat it as following the common background.
            slide.BackgroundBrush = commonBackground;
            slide.SetInkMode(this.mode);
            this.Slides.Add(slide);
            // Setting CurrentSlide raises BeforeSelectedSlide for the previous slide before
            // NewSlideComplated is raised.
            CurrentSlide = slide;
            OnNewSlideComplated();
        }
        /// <summary>
        /// 插入新页面
        /// </summary>
        public void InsertNewSlide()
        {
            if (CurrentSlide != null)
            {
                CurrentSlide.Part.SelectionService.ClearSelection();
            }
            Slide slide = new Slide();
            slide.SelectElementChanged += slide_SelectElementChanged;
            slide.BackgroundBrush = commonBackground;
            slide.SetInkMode(this.mode);
            if (CurrentSlide != null)
            {
                // Slides after the current one shift up by one Index to open a gap, and the new
                // slide takes CurrentSlide.Index + 1 at position index + 1. Example: four slides,
                // current Index 2 at position 1: Indexes 3 and 4 become 4 and 5, and the new slide
                // gets Index 3 at position 2.
                this.Slides.Where(s => s.Index > CurrentSlide.Index).ToList().ForEach(s => { s.Index++; });
                int index = this.Slides.IndexOf(CurrentSlide);
                slide.Index = CurrentSlide.Index + 1;
                this.Slides.Insert(index + 1, slide);
            }
            else
            {
                // With no current slide the new slide is appended with Index 1.
                slide.Index = 1;
                this.Slides.Add(slide);
            }
            CurrentSlide = slide;
        }
        /// <summary>
        /// 设置当前页面的背景
        /// </summary>
        /// <param name="model"></param>
        public void SetSlideBackground(BrushModel model)
        {
            if (CurrentSlide != null)
            {
                // The undo command captures the old brush before assignment; setting first would
                // record the new brush as both old and new values. A model whose Id differs from
                // CommonBackground detaches this slide from later common-background changes.
                SlideBackgroundChangedCommand command = new SlideBackgroundChangedCommand(CurrentSlide, CurrentSlide.BackgroundBrush, model);
                CurrentSlide.GrowingCommandFactory.Enqueue(command);
                CurrentSlide.BackgroundBrush = model;
            }

        }
        /// <summary>
        /// 设置为公共背景
        /// </summary>
        /// <param name="model"></param>
        public void SetCommonBackground(BrushModel model)
        {
            foreach (Slide slide in slides)
            {
                // Only slides still following the old common background get an undo command, each
                // on its own slide's factory; the brush swap itself happens in the
                // CommonBackground setter below.
                if (slide.BackgroundBrush.Id == commonBackground.Id)
                {
                    SlideBackgroundChangedCommand command = new SlideBackgroundChangedCommand(slide, slide.BackgroundBrush, model);
                    slide.GrowingCommandFactory.Enqueue(command);
                }
            }
            // The setter compares Ids against the old model and swaps brushes, so this call has to
            // come after the commands have captured the old brushes.
            CommonBackground = model;
        }
        /// <summary>
        /// 改变当前页被选中字体
        /// </summary>
        /// <param name="fontFamily"></param>
        public void ChangeFontFamily(FontFamily fontFamily)
        {
            // There is no CurrentSlide null check, so callers must ensure a slide exists. Only
            // RichTextElement items change; each gets an undo command with old and new values
            // before assignment, and the list is enqueued once, even when it is empty.
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                commands.Add(new TextElementPropertyChangedCommand(el, "FontFamily", el.FontFamily, fontFamily));
                el.FontFamily = fontFamily;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 修改字体颜色
        /// </summary>
        /// <param name="fill"></param>
        public void ChangeTextFill(Brush fill)
        {
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                // Setting a text fill also resets Stroke to transparent, recorded as a second
                // command so undo can restore both values.
                commands.Add(new TextElementPropertyChangedCommand(el, "Fill", el.Fill, fill));
                el.Fill = fill;
                commands.Add(new TextElementPropertyChangedCommand(el, "Stroke", el.Stroke, Brushes.Transparent));
                el.Stroke = Brushes.Transparent;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变当前页被选中对象的字体大小
        /// </summary>
        /// <param name="fontSize"></param>
        public void ChangeFontSize(double fontSize)
        {
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                commands.Add(new TextElementPropertyChangedCommand(el, "FontSize", el.FontSize, fontSize));
                el.FontSize = fontSize;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变当前页被选中对象的字体颜色
        /// </summary>
        /// <param name="color"></param>
        public void ChangeFontForeground(Color color)
        {
            // A separate SolidColorBrush is built for the command and for the element, both from
            // the same color.
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                commands.Add(new TextElementPropertyChangedCommand(el, "Foreground", el.Foreground, new SolidColorBrush(color)));
                el.Foreground = new SolidColorBrush(color);
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变当前页面选中字体的加粗属性
        /// </summary>
        /// <param name="isBold">true加粗 false不加粗</param>
        public void ChangeFontWeight(bool isBold)
        {
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                // true maps to FontWeights.Bold and false to Normal; the old weight is read before
                // assignment so undo restores it.
                commands.Add(new TextElementPropertyChangedCommand(el, "FontWeight",
                    el.FontWeight, (isBold) ? FontWeights.Bold : FontWeights.Normal));
                el.FontWeight = (isBold) ? FontWeights.Bold : FontWeights.Normal;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }

        /// <summary>
        /// 改变选中字体的风格
        /// </summary>
        /// <param name="isItalic">true 斜体 false不是斜体</param>
        public void ChangeFontStyle(bool isItalic)
        {
            // true maps to FontStyles.Italic and false to Normal, with the same record-then-assign
            // order.
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                commands.Add(new TextElementPropertyChangedCommand(el, "FontStyle",
                    el.FontStyle, (isItalic) ? FontStyles.Italic : FontStyles.Normal));
                el.FontStyle = (isItalic) ? FontStyles.Italic : FontStyles.Normal;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变文本下划线
        /// </summary>
        /// <param name="isUnderline"></param>
        public void ChangeUnderline(bool isUnderline)
        {
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                if (isUnderline)
                {
                    // The underline pen takes the element's current Foreground with thickness 1.0,
                    // so its color matches the text color at the moment it is added.
                    TextDecoration underline = new TextDecoration(TextDecorationLocation.Underline,
                        new Pen(el.Foreground, 1.0), 0.0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);
                    // When decorations exist they are copied into a new collection before adding,
                    // so the object recorded as the old value is not modified and undo can restore
                    // it. Turning underline on twice adds a second underline entry.
                    if (el.TextDecorations == null)
                    {
                        TextDecorationCollection textDecorations = new TextDecorationCollection();
                        textDecorations.Add(underline);
                        commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                        el.TextDecorations = textDecorations;
                    }
                    else
                    {
                        TextDecorationCollection textDecorations = new TextDecorationCollection(el.TextDecorations);
                        textDecorations.Add(underline);
                        commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                        el.TextDecorations = textDecorations;
                    }
                }
                else
                {
                    // Turning underline off rebuilds the collection from each decoration not
                    // located at Underline, so strikethrough and the rest survive; the result may
                    // be an empty collection rather than null.
                    TextDecorationCollection textDecorations = new TextDecorationCollection();
                    if (el.TextDecorations != null)
                    {
                        foreach (TextDecoration td in el.TextDecorations)
                        {
                            if (td.Location != TextDecorationLocation.Underline)
                            {
                                textDecorations.Add(td);
                            }
                        }
                    }
                    commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                    el.TextDecorations = textDecorations;
                }
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变选中文本的穿越线
        /// </summary>
        /// <param name="isStrikethrough"></param>
        public void ChangeStrikethrough(bool isStrikethrough)
        {
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                if (isStrikethrough)
                {
                    // Strikethrough follows the same rules as ChangeUnderline with
                    // TextDecorationLocation.Strikethrough: pen from the current Foreground,
                    // copy-then-add when turning on, filter-out when turning off.
                    TextDecoration Strikethrough = new TextDecoration(TextDecorationLocation.Strikethrough,
                        new Pen(el.Foreground, 1.0), 0.0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);
                    if (el.TextDecorations == null)
                    {
                        TextDecorationCollection textDecorations = new TextDecorationCollection();
                        textDecorations.Add(Strikethrough);
                        commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                        el.TextDecorations = textDecorations;
                    }
                    else
                    {
                        TextDecorationCollection textDecorations = new TextDecorationCollection(el.TextDecorations);
                        textDecorations.Add(Strikethrough);
                        commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                        el.TextDecorations = textDecorations;
                    }
                }
                else
                {
                    TextDecorationCollection textDecorations = new TextDecorationCollection();
                    if (el.TextDecorations != null)
                    {
                        foreach (TextDecoration td in el.TextDecorations)
                        {
                            if (td.Location != TextDecorationLocation.Strikethrough)
                            {
                                textDecorations.Add(td);
                            }
                        }
                    }
                    commands.Add(new TextElementPropertyChangedCommand(el, "TextDecorations", el.TextDecorations, textDecorations));
                    el.TextDecorations = textDecorations;
                }
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
        }
        /// <summary>
        /// 改变文本水平格式
        /// </summary>
        /// <param name="align"></param>
        public void ChangeTextAlign(TextAlignment align)
        {
            // Writes one TextAlignment to each selected rich-text element with an undo record;
            // Justify is also the off value used by the alignment commands.
            var richTextElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<RichTextElement>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (RichTextElement el in richTextElements)
            {
                commands.Add(new TextElementPropertyChangedCommand(el, "TextAlignment", el.TextAlignment, align));
                el.TextAlignment = align;
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);

        }
        /// <summary>
        /// 克隆演示文稿
        /// </summary>
        /// <returns>返回一个克隆的演示文稿</returns>
        public Presentation Clone()
        {
            // The clone starts as a new Presentation whose generated ID and default name are
            // overwritten with this one's, so the copy shares ID and Name.
            Presentation document = new Presentation();
            try
            {
                document.ID = this.ID;
                document.Name = this.Name;
                document.Summary = this.Summary;
                document.Rtf = this.Rtf;
                foreach (Slide slide in this.Slides)
                {
                    // Cloned slides keep the source slide IDs and Index values and forward
                    // PlayImageResource to the new document; selection events are not wired here.
                    Slide cloneSlide = new Slide(slide.ID);
                    cloneSlide.PlayImageResource += delegate(object sender, Element e)
                        {
                            document.OnPlayImageResource(sender, e);
                        };
                    // The background BrushModel is assigned by reference, so source and clone
                    // share the same object.
                    cloneSlide.BackgroundBrush = slide.BackgroundBrush;
                    cloneSlide.Index = slide.Index;
                    // Ink strokes are cloned one by one into a new StrokeCollection, so drawing on
                    // one copy does not change the other.
                    StrokeCollection strokeCollection = new StrokeCollection();
                    foreach (Stroke s in slide.Strokes)
                    {
                        Stroke stroke = s.Clone();
                        strokeCollection.Add(stroke);
                    }
                    cloneSlide.Strokes = strokeCollection;
                    // Only Element children of the slide's Part are copied, through the private
                    // Clone(Element) overload.
                    foreach (Element el in slide.Part.Children.OfType<Element>())
                    {
                        Element cloneEl = this.Clone(el);
                        cloneSlide.Part.Children.Add(cloneEl);

                    }
                    // Resources are copied field by field into new ResourceModel objects.
                    foreach (ResourceModel resource in slide.ResourceList)
                    {
                        ResourceModel cResource = new ResourceModel();
                        cResource.Id = resource.Id;
                        cResource.Name = resource.Name;
                        cResource.SourceType = resource.SourceType;
                        cResource.ResourceType = resource.ResourceType;
                        cResource.Url = resource.Url;
                        cloneSlide.ResourceList.Add(cResource);
                    }
                    document.Slides.Add(cloneSlide);
                }
                // The first slide becomes current when there is one; an empty presentation leaves
                // CurrentSlide null.
                if (document.Slides.Count > 0)
                {
                    document.CurrentSlide = document.Slides[0];
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the partly filled clone is still returned.
                LogHelper.Error(ex);
            }
            return document;
        }
        /// <summary>
        /// 克隆图形对象
        /// </summary>
        /// <param name="el">被克隆的图形对象</param>
        /// <returns>返回克隆后的图形对象</returns>
        private Element Clone(Element el)
        {
            // Builds a new element of the same ElementType with the same ID, then copies the
            // shared layout state after the type-specific branch.
            Element element = null;
            if (el.ElementType == ElementTypes.Shape)
            {
                var el0 = (ShapeElement)el;
                ShapeElement element0 = new ShapeElement(el0.ID, el0.Fill, new Pen(el0.Stroke, el0.StrokeThickness));
                element0.DrawShape(el0.Data, el0.Width, el0.Height);
                element = element0;
            }
            else if (el.ElementType == ElementTypes.Text)
            {
                var el0 = (RichTextElement)el;
                // Text elements rebuild their shape geometry and copy text formatting and audio;
                // Foreground and TextDecorations are assigned by reference.
                RichTextElement element0 = new RichTextElement(el0.ID, el0.Fill, new Pen(el0.Stroke, el0.StrokeThickness));
                element0.DrawShape(el0.Data, el0.Width, el0.Height);
                element0.TextAlignment = el0.TextAlignment;
                element0.Text = el0.Text;
                element0.Foreground = el0.Foreground;
                element0.FontSize = el0.FontSize;
                element0.FontFamily = el0.FontFamily;
                element0.FontStyle = el0.FontStyle;
                element0.FontWeight = el0.FontWeight;
                element0.TextDecorations = el0.TextDecorations;
                element0.SourceType = el0.SourceType;
                element0.AudioFilePath = el0.AudioFilePath;
                element = element0;
            }
            else if (el.ElementType == ElementTypes.Material)
            {
                var el0 = (ImageElement)el;
                // Material and Resource both become ImageElement; the Material branch also passes
                // ServerId, using a different constructor.
                element = new ImageElement(el0.ID, el.ServerId, el0.LocalFilePath, el0.ServerFilePath, el0.SourceType);
                ((ImageElement)element).AudioFilePath = el0.AudioFilePath;
            }
            else if (el.ElementType == ElementTypes.Resource)
            {
                var el0 = (ImageElement)el;
                element = new ImageElement(el0.ID, el0.LocalFilePath, el0.ServerFilePath, el0.SourceType);
                ((ImageElement)element).AudioFilePath = el0.AudioFilePath;
            }
            else if (el.ElementType == ElementTypes.Group)
            {
                var el0 = (GroupElement)el;
                GroupElement element0 = new GroupElement(el0.ID);
                // Groups clone their Element children recursively into the new group's Content.
                foreach (Element e in el0.Content.Children.OfType<Element>())
                {
                    Element el1 = Clone(e);
                    element0.Content.Children.Add(el1);
                }
                element = element0;
            }
            // If ElementType matches none of the branches, element is still null here and these
            // assignments throw, which Clone() catches and logs.
            element.ShowMaskLayer = el.ShowMaskLayer;
            element.Width = el.Width;
            element.Height = el.Height;
            element.ParentID = el.ParentID;
            element.IsGroup = el.IsGroup;
            element.ScaleX = el.ScaleX;
            element.ScaleY = el.ScaleY;
            element.IsLocked = el.IsLocked;
            // Canvas position and ZIndex are attached properties, so they are copied explicitly;
            // RenderTransform is shared by reference.
            Canvas.SetLeft(element, Canvas.GetLeft(el));
            Canvas.SetTop(element, Canvas.GetTop(el));
            Panel.SetZIndex(element, Panel.GetZIndex(el));
            element.RenderTransform = el.RenderTransform;
            return element;
        }
        /// <summary>
        /// 设置笔的颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetStrokeColor(Color color)
        {
            // The ink setters below forward to the current slide and do nothing when no slide is
            // current.
            if (CurrentSlide != null)
            {
                CurrentSlide.SetStrokeColor(color);
            }
        }
        /// <summary>
        /// 设置笔的大小
        /// </summary>
        /// <param name="size"></param>
        public void SetStrokeSize(double size)
        {

            if (CurrentSlide != null)
            {
                CurrentSlide.SetStrokeSize(size);
            }
        }
        /// <summary>
        /// 设置橡皮檫大小
        /// </summary>
        /// <param name="size"></param>
        public void SetEraserSize(double size)
        {
            if (CurrentSlide != null)
            {
                CurrentSlide.SetEraserSize(size);
            }
        }
        /// <summary>
        /// 设置笔或橡皮檫
        /// </summary>
        /// <param name="inkStyle"></param>
        public void SetInkStyle(InkStyles inkStyle, double size)
        {
            if (CurrentSlide != null)
            {
                CurrentSlide.SetInkStyle(inkStyle, size);
            }
        }
        /// <summary>
        /// 插入图形对象
        /// </summary>
        /// <param name="type">图形类型</param>
        /// <param name="fill">填充色</param>
        /// <param name="data">图形数据</param>
        /// <param name="pen">笔</param>
        /// <param name="size">图形大小</param>
        public void InsertShapeElement(ShapeTypes type, Brush fill, Geometry data, Pen pen, Size size, Point? position = null)
        {
            // Does nothing without a current slide; the optional position is passed on as given.
            if (CurrentSlide != null)
            {
                CurrentSlide.InsertShapeElement(fill, pen, type, data, size, position);
            }
        }
        /// <summary>
        /// 插入文本对象
        /// </summary>
        /// <param name="data">文本数据</param>
        /// <param name="fill">填充色</param>
        /// <param name="pen">笔</param>
        /// <param name="size">文本大小</param>
        public RichTextElement InsertTextElement(Geometry data, Brush fill, Pen pen, Size size, Point? position = null)
        {
            if (CurrentSlide != null)
            {
                return CurrentSlide.InsertTextElement(data, fill, pen, size, position);
            }
            // Callers get null when no slide is current.
            return null;
        }
        /// <summary>
        /// 改变选中形状的填充色
        /// </summary>
        /// <param name="fill">新的填充色属性</param>
        public void ChangeShapeFill(Brush fill)
        {
            // Shape-format changes touch only ShapeElement items in the selection, record old and
            // new values per element and enqueue the batch once; nothing happens without a current
            // slide.
            if (CurrentSlide != null)
            {
                var shapeElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<ShapeElement>();
                List<IGrowingCommand> commands = new List<IGrowingCommand>();
                foreach (ShapeElement el in shapeElements)
                {
                    commands.Add(new ShapeElementPropertyChangedCommand(el, "Fill", el.Fill, fill));
                    el.Fill = fill;
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            }
        }
        /// <summary>
        /// 改变选中形状的边框颜色
        /// </summary>
        /// <param name="stroke">新的边框颜色属性</param>
        public void ChangeShapeStroke(Brush stroke)
        {
            if (CurrentSlide != null)
            {
                var shapeElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<ShapeElement>();
                List<IGrowingCommand> commands = new List<IGrowingCommand>();
                foreach (ShapeElement el in shapeElements)
                {
                    commands.Add(new ShapeElementPropertyChangedCommand(el, "Stroke", el.Stroke, stroke));
                    el.Stroke = stroke;
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            }
        }
        /// <summary>
        /// 改变选中形状的边框样式
        /// </summary>
        /// <param name="strokeDashArray">新的边框样式 null 实线边框 其他结果点序为虚线边框样式</param>
        public void ChangeShapeBorderStyle(DoubleCollection strokeDashArray)
        {
            if (CurrentSlide != null)
            {
                var shapeElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<ShapeElement>();
                List<IGrowingCommand> commands = new List<IGrowingCommand>();
                foreach (ShapeElement el in shapeElements)
                {
                    commands.Add(new ShapeElementPropertyChangedCommand(el, "StrokeDashArray", el.StrokeDashArray, strokeDashArray));
                    el.StrokeDashArray = strokeDashArray;
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            }
        }
        /// <summary>
        /// 改变选中形状的边框粗细
        /// </summary>
        /// <param name="thickness">新的边框粗细</param>
        public void ChangeShapeStrokeThickness(double thickness)
        {
            if (CurrentSlide != null)
            {
                var shapeElements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<ShapeElement>();
                List<IGrowingCommand> commands = new List<IGrowingCommand>();
                foreach (ShapeElement el in shapeElements)
                {
                    commands.Add(new ShapeElementPropertyChangedCommand(el, "StrokeThickness", el.StrokeThickness, thickness));
                    el.StrokeThickness = thickness;
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            }
        }
        /// <summary>
        /// 插入资源文件
        /// </summary>
        /// <param name="id">图片元素的ID</param>
        /// <param name="materialId">资源文件的id</param>
        /// <param name="localFilePath">图片元素的本地文件路径</param>
        /// <param name="serverFilePath">图片元素的服务端文件路径</param>
        public void InsertMaterial(string id, string materialId, string localFilePath, string serverFilePath, Point? position = null)
        {
            if (CurrentSlide != null)
            {
                CurrentSlide.InsertMaterial(id, materialId, localFilePath, serverFilePath, position);
            }
        }
        /// <summary>
        /// 插入图片资源
        /// </summary>
        /// <param name="path"></param>
        public void InsertPictureResource(string path)
        {
            // The resource helpers below use CurrentSlide without checking it; the menu commands
            // that call them are gated by HasCurrentSlide.
            CurrentSlide.InsertResource(path, ResourceTypes.Picture, SourceTypes.Local);
        }
        /// <summary>
        /// 插入视频资源
        /// </summary>
        /// <param name="path">视频资源本地文件路径</param>
        public void InsertVideoResource(string path)
        {
            CurrentSlide.InsertResource(path, ResourceTypes.Video, SourceTypes.Local);
        }
        /// <summary>
        /// 插入flash资源
        /// </summary>
        /// <param name="path">flash资源本地文件路径</param>
        public void InsertFlashResource(string path)
        {
            CurrentSlide.InsertResource(path, ResourceTypes.Flash, SourceTypes.Local);
        }
        /// <summary>
        /// 插入音乐资源
        /// </summary>
        /// <param name="path">音乐资源本地文件路径</param>
        public void InsertMusicResource(string path)
        {
            CurrentSlide.InsertResource(path, ResourceTypes.Audio, SourceTypes.Local);
        }
        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="model">资源模型</param>
        public void DeleteResource(ResourceModel model)
        {
            CurrentSlide.DeleteResource(model);
        }
        /// <summary>
        /// 清空图形对象与笔迹
        /// </summary>
        public void Clear()
        {
            if (CurrentSlide != null)
            {
                List<IGrowingCommand> commands = new List<IGrowingCommand>();
                // Children are removed from the front until none remain; each removal is recorded
                // as an ElementsChangedCommand with null as the new element and the removed one as
                // the old. A child that is not an Element becomes null in this cast.
                while (CurrentSlide.Part.Children.Count > 0)
                {
                    Element shape = CurrentSlide.Part.Children[0] as Element;
                    CurrentSlide.Part.Children.Remove(shape);
                    IGrowingCommand command = new ElementsChangedCommand(CurrentSlide, null, shape);
                    commands.Add(command);
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                // Strokes are cleared after the element batch is enqueued and are not part of it.
                CurrentSlide.ClearStroke();
            }
        }
        /// <summary>
        /// 清空笔迹
        /// </summary>
        public void ClearStrokes()
        {
            // No null check is made, so a current slide must exist.
            CurrentSlide.ClearStroke();
        }
        #endregion


        /// <summary>
        /// 将页面复制到剪切板中
        /// </summary>
        private void CopySlide(Slide slide)
        {
            // The slide is serialized with the flag false and put on the clipboard under the Xaml
            // data format after clearing it; PasteSlide_Enabled and PasteSlide read it back from
            // that format.
            XElement slideXML = SerializeHelper.SerializeSilde(slide, false);
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(System.Windows.DataFormats.Xaml, slideXML);
        }
        /// <summary>
        /// 删除页
        /// </summary>
        private void DeleteSlide(Slide slide)
        {
            // The next current slide is chosen while the slide is still in Slides, because
            // GetAdjacentSlide needs its position and renumbers the slides after it; removing
            // first would break both.
            CurrentSlide = GetAdjacentSlide(slide);
            this.Slides.Remove(slide);
        }

        private void UpdateZIndex()
        {
            // Renumbers ZIndex to 0..n-1 in the current stacking order, closing gaps left by
            // deleted elements; for example z values 0, 2, 5 become 0, 1, 2. Cast<Element>
            // requires each child to be an Element.
            var elements = CurrentSlide.Part.Children.Cast<Element>().OrderBy(item => Panel.GetZIndex(item)).Select(item => item).ToList(); ;
            for (int i = 0; i < elements.Count; i++)
            {
                Panel.SetZIndex(elements[i], i);
            }
        }

        private bool BelongToSameGroup(IGroupable item1, IGroupable item2)
        {
            var group1 = CurrentSlide.Part.SelectionService.GetGroupRoot(item1);
            var group2 = CurrentSlide.Part.SelectionService.GetGroupRoot(item2);
            // Two items belong together when the selection service reports group roots with the
            // same ID.
            return group1.ID == group2.ID;
        }
        /// <summary>
        /// 粘贴页面
        /// </summary>
        private void PasteSlide()
        {
            XElement slideXML = LoadSerializedDataFromClipBoard();
            // A null result, from no data, empty data or malformed XML, makes paste do nothing.
            if (slideXML == null)
            {
                return;
            }
            // Deserialized with the flag true; both selection and image-resource events are wired
            // to this presentation.
            Slide slide = SerializeHelper.DeserializeSlide(slideXML, true);
            slide.SelectElementChanged += new Slide.SelectElementChangedHandler(slide_SelectElementChanged);
            slide.PlayImageResource += new Slide.PlayImageResourceHandler(slide_PlayImageResource);
            // Placement matches InsertNewSlide: later slides shift up one Index and the pasted
            // slide goes right after the current slide.
            if (this.CurrentSlide != null)
            {
                this.Slides.Where(s => s.Index > CurrentSlide.Index).ToList().ForEach(s => { s.Index++; });
                int index = this.Slides.IndexOf(CurrentSlide);
                slide.Index = CurrentSlide.Index + 1;
                this.Slides.Insert(index + 1, slide);
            }
            else
            {
                slide.Index = 1;
                this.Slides.Add(slide);
            }
            CurrentSlide = slide;
            // The same XML is written back to the clipboard after the paste.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(System.Windows.DataFormats.Xaml, slideXML);
        }

        private void slide_SelectElementChanged(object sender, IEnumerable<Element> el)
        {
            this.OnSelectElementChanged(sender, el);
        }
        private void slide_PlayImageResource(object sender, Element el)
        {
            this.OnPlayImageResource(sender, el);
        }
        /// <summary>
        /// Returns null when the clipboard has no Xaml data, the data is not a non-empty string, or
        /// parsing fails; parse errors are logged, not thrown. DTDs are prohibited and whitespace
        /// is dropped while reading. CanExecute handlers call this, so it runs often.
        /// </summary>
        private XElement LoadSerializedDataFromClipBoard()
        {
            if (System.Windows.Clipboard.ContainsData(System.Windows.DataFormats.Xaml))
            {
                String xaml = System.Windows.Clipboard.GetData(System.Windows.DataFormats.Xaml) as String;
                if (string.IsNullOrEmpty(xaml))
                {
                    return null;
                }
                try
                {
                    return XElement.Load(XmlReader.Create(new StringReader(xaml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, IgnoreWhitespace = true }));
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the slide that becomes current after slide is deleted and renumbers the slides
        /// after it as a side effect, so it is only meant to be called just before the removal.
        /// </summary>
        private Slide GetAdjacentSlide(Slide slide)
        {
            // With one slide or none there is no neighbour and null is returned; the CurrentSlide
            // setter ignores null, so the current slide stays as it was.
            if (this.Slides.Count <= 1)
            {
                return null;
            }
            int index = this.Slides.IndexOf(slide);
            // Deleting the last slide wraps to the first slide; no slide follows it, so no Index
            // changes.
            if (index == this.Slides.Count - 1)
            {
                return this.Slides[0];
            }
            // Later slides drop one Index and the slide after the deleted one is returned.
            // Example: four slides, deleting Index 2 at position 1: Indexes 3 and 4 become 2 and
            // 3, and Slides[2] becomes current, landing at position 1 once the removal happens.
            this.Slides.Where(s => s.Index > slide.Index).ToList().ForEach(s => { s.Index--; });
            return this.Slides[index + 1];
        }
        /// <summary>
        /// 当前页不为空
        /// </summary>
        /// <returns></returns>
        private bool HasCurrentSlide()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 是否有选择的图形元素
        /// </summary>
        /// <returns></returns>
        public bool HasSelectedElement()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            // Counts every selected item, not only Element instances.
            return CurrentSlide.Part.SelectionService.CurrentSelection.Count() > 0;
        }
        /// <summary>
        /// 删除所有被选中的图形对象
        /// </summary>
        public void DeleteCurrentSelection()
        {
            // Removed elements are recorded as ElementsChangedCommand with the element as old
            // value and null as new. The selection is cleared only after the loop, so it stays
            // fixed while items leave Children, and UpdateZIndex then closes the z gaps.
            var items = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            foreach (Element item in items)
            {
                CurrentSlide.Part.Children.Remove(item);
                ElementsChangedCommand command = new ElementsChangedCommand(
                    CurrentSlide, null, item);
                commands.Add(command);
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            CurrentSlide.Part.SelectionService.ClearSelection();
            UpdateZIndex();
        }
        /// <summary>
        /// 复制被选中的图形对象
        /// </summary>
        public void CopyElement()
        {
            try
            {
                // Copied elements are wrapped as Root, then Elements, then Element XML;
                // Paste_Enabled and PasteElement look for that Root name. Serialization or
                // clipboard failures are logged.
                var items = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>();
                XElement rootElement = new XElement("Root");
                rootElement.Add(new XElement("Elements", SerializeHelper.SerializeElements(items)));
                // Offsets of 10 units in both directions are stored with the data, so pasted
                // copies land shifted from the originals rather than on top of them.
                rootElement.Add(new XAttribute("OffsetX", 10));
                rootElement.Add(new XAttribute("OffsetY", 10));
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.Xaml, rootElement);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 从剪切板粘贴图形对象
        /// </summary>
        public void PasteElement()
        {
            try
            {
                // Parses the clipboard string with the same reader settings as
                // LoadSerializedDataFromClipBoard; any failure in this method, including a missing
                // element or attribute, is caught and logged.
                XElement rootElement = XElement.Load(XmlReader.Create(new StringReader(System.Windows.Clipboard.GetData(System.Windows.DataFormats.Xaml) as String), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, IgnoreWhitespace = true }));
                var items = rootElement.Element("Elements").Elements("Element");
                Dictionary<string, string> mappingOldToNewIDs = new Dictionary<string, string>();
                List<ISelectable> newItems = new List<ISelectable>();
                // Offsets are parsed with the invariant culture, so the stored numbers read the
                // same under any user locale.
                double offsetX = double.Parse(rootElement.Attribute("OffsetX").Value, CultureInfo.InvariantCulture);
                double offsetY = double.Parse(rootElement.Attribute("OffsetY").Value, CultureInfo.InvariantCulture);
                var commands = new List<ElementsChangedCommand>();
                foreach (XElement itemXML in items)
                {
                    CopyElement(itemXML, mappingOldToNewIDs, newItems, offsetX, offsetY, commands);
                }
                CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                CurrentSlide.Part.SelectionService.ClearSelection();
                // Once all items exist, each non-empty ParentID is rewritten from the old ID to
                // the new one through the map, so copied members point at the copied group; an ID
                // not in the map throws and is logged.
                foreach (Element el in newItems)
                {
                    if (el.ParentID != string.Empty)
                    {
                        el.ParentID = mappingOldToNewIDs[el.ParentID];
                    }
                }
                // Only top-level items, those with an empty ParentID, are selected, and
                // BringToFront then lifts that selection above the existing elements.
                foreach (Element el in newItems)
                {
                    if (el.ParentID == string.Empty)
                    {
                        CurrentSlide.Part.SelectionService.AddToSelection(el);
                    }
                }
                // Execute is called directly on a fresh command, bypassing its CanExecute test.
                BringToFront.Execute(null);
                // The root is written back with the same OffsetX and OffsetY, so each later paste
                // uses the same 10-unit shift from the original positions.
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.Xaml, rootElement);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 粘贴1个图形对象（相当于Ctrl+C，Ctrl+v）
        /// </summary>
        /// <param name="itemXML">被复制的图形XML</param>
        /// <param name="mappingOldToNewIDs">旧ID和新ID对照表</param>
        /// <param name="newItems">新的图形列表</param>
        /// <param name="offsetX">横向偏移量</param>
        /// <param name="offsetY">竖向偏移量</param>
        private void CopyElement(XElement itemXML, Dictionary<string, string> mappingOldToNewIDs, List<ISelectable> newItems,
            double offsetX, double offsetY, List<ElementsChangedCommand> commands)
        {
            // ElementType is stored as an integer and parsed back into the enum; a non-numeric
            // value throws.
            ElementTypes type = (ElementTypes)int.Parse(itemXML.Element("ElementType").Value);
            string oldID = itemXML.Element("ID").Value;
            // Each pasted element gets a fresh GUID and the old-to-new pair is recorded; a
            // duplicate old ID makes Dictionary.Add throw.
            string newID = Guid.NewGuid().ToString();
            mappingOldToNewIDs.Add(oldID, newID);
            // The deserializer receives the new ID and the paste offsets.
            Element newItem = SerializeHelper.DeserializeElement(itemXML, newID, offsetX, offsetY, true);
            newItems.Add(newItem);
            // For groups, the members deserialized inside the group also get new IDs and are added
            // to newItems.
            if (type == ElementTypes.Group)
            {
                CopyGroupElement((GroupElement)newItem, mappingOldToNewIDs, newItems);
            }

            // Only parentless items are added to the slide's Children and recorded as additions
            // with the new item and a null old value; group members stay inside their group's
            // content.
            if (newItem.ParentID == string.Empty)
            {
                CurrentSlide.Part.Children.Add(newItem);
                ElementsChangedCommand command = new ElementsChangedCommand(CurrentSlide, newItem, null);
                commands.Add(command);
            }
        }
        /// <summary>
        /// 粘贴一个组合图形对象（相当于Ctrl+C，Ctrl+v）
        /// </summary>
        /// <param name="groupElement">被复制的组合图形</param>
        /// <param name="mappingOldToNewIDs">旧ID和新ID对照表</param>
        /// <param name="newItems">新的图形列表</param>
        private void CopyGroupElement(GroupElement groupElement, Dictionary<string, string> mappingOldToNewIDs, List<ISelectable> newItems)
        {
            foreach (Element el in groupElement.Content.Children.OfType<Element>())
            {
                CopyGroupMemberElement(el, mappingOldToNewIDs, newItems);
            }
        }
        /// <summary>
        /// 粘贴一个图形对象（相当于Ctrl+C，Ctrl+v）
        /// </summary>
        /// <param name="el">被复制的组合图形</param>
        /// <param name="mappingOldToNewIDs">旧ID和新ID对照表</param>
        /// <param name="newItems">新的图形列表</param>
        private void CopyGroupMemberElement(Element el, Dictionary<string, string> mappingOldToNewIDs, List<ISelectable> newItems)
        {
            // A nested group is not given a new ID here; the recursion reaches its leaf elements,
            // which are.
            if (el is GroupElement)
            {
                CopyGroupElement((GroupElement)el, mappingOldToNewIDs, newItems);
                return;
            }
            string oldID = el.ID;
            // The member's ID is replaced in place on the deserialized object, and the old-to-new
            // pair lets PasteElement remap ParentID values.
            el.ID = Guid.NewGuid().ToString();
            mappingOldToNewIDs.Add(oldID, el.ID);
            newItems.Add(el);
        }
        /// <summary>
        /// 粘贴是否可用属性
        /// </summary>
        /// <returns></returns>
        public bool Paste_Enabled()
        {
            // Disabled when nothing parses from the clipboard; enabled when the parsed root is
            // named Root, as CopyElement writes it.
            bool result = System.Windows.Clipboard.ContainsData(System.Windows.DataFormats.Xaml);
            XElement elementXML = LoadSerializedDataFromClipBoard();
            if (elementXML == null)
            {
                result = false;
            }
            else if (elementXML.Name == "Root")
            {
                result = true;
            }
            return result;
        }
        private bool Group_Enabled()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            // Grouping needs at least two selected elements that are not GroupElement; a shape
            // plus a group counts as one and leaves the command disabled.
            return CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => !(item is GroupElement)).Count() > 1;
        }
        /// <summary>
        /// 当前页是否有图形元素
        /// </summary>
        /// <returns></returns>
        public bool HasElement()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            // Counts only Element children of the slide's Part.
            return CurrentSlide.Part.Children.OfType<Element>().Count() > 0;
        }
        /// <summary>
        /// 选中页面中的所有元素
        /// </summary>
        public void SelectAll()
        {
            // No null check is made, so a current slide must exist.
            CurrentSlide.Part.SelectionService.SelectAll();
        }
        /// <summary>
        /// 撤销
        /// </summary>
        public void Undo()
        {
            // Unlike UndoCommand there is no null or CanUndo check here; callers are expected to
            // check CanUndo first.
            this.currentSlide.GrowingCommandFactory.Undo();
        }

        /// <summary>
        /// 重做
        /// </summary>
        public void Redo()
        {
            this.currentSlide.GrowingCommandFactory.Redo();
        }



        /// <summary>
        /// Drag over the slide list: only a Slide dragged onto a different Slide shows an insert
        /// adorner and a move effect; other drags keep the defaults.
        /// </summary>
        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            if (dropInfo.Data is Slide && dropInfo.TargetItem is Slide
                && !dropInfo.Data.Equals(dropInfo.TargetItem))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Renumbers the slides between source and target, then moves the source into the target's
        /// position.
        /// </summary>
        void IDropTarget.Drop(DropInfo dropInfo)
        {
            Slide target = (Slide)dropInfo.TargetItem;
            Slide source = (Slide)dropInfo.Data;
            int targetIndex = Slides.IndexOf(target);
            int sourceIndex = Slides.IndexOf(source);
            // Moving down: slides after the source up to the target each drop one Index. Example:
            // five slides, source Index 2 at position 1, target Index 4 at position 3: Indexes 3
            // and 4 become 2 and 3, the source becomes 4, and Move(1, 3) places it.
            if (targetIndex > sourceIndex)
            {
                this.Slides.Where(s => s.Index <= target.Index && s.Index > source.Index).ToList().ForEach(s => { s.Index--; });
            }
            else
            {
                // Moving up: slides from the target up to the one before the source each gain one
                // Index. Example: source Index 4 at position 3, target Index 2 at position 1:
                // Indexes 2 and 3 become 3 and 4, the source becomes 2, and Move(3, 1) places it.
                this.Slides.Where(s => s.Index >= target.Index && s.Index < source.Index).ToList().ForEach(s => { s.Index++; });
            }
            // The source takes targetIndex + 1, the 1-based number of the position it moves into.
            source.Index = targetIndex + 1;
            Slides.Move(sourceIndex, targetIndex);
        }
        /// <summary>
        /// 上移一层
        /// </summary>
        public ICommand BringForward
        {
            get
            {
                return new RelayCommand(BringElementsForward, CanMoveElementToPrevious);
            }
        }
        /// <summary>
        /// Forward and backward moves are enabled whenever a slide is current, even with an empty
        /// selection, in which case an empty batch is enqueued.
        /// </summary>
        private bool CanMoveElementToPrevious()
        {
            return HasCurrentSlide();
        }
        private void BringElementsForward()
        {
            // Selected items are handled from the topmost down, so the highest one moves first and
            // claims the top slots.
            List<Element> elements = CurrentSlide.Part.SelectionService.CurrentSelection.
               OrderByDescending(item => Panel.GetZIndex(item as Element)).Select(item => item as Element).ToList();
            int count = CurrentSlide.Part.Children.Count;
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            for (int i = 0; i < elements.Count; i++)
            {
                // The i-th selected item, counting from the top, may rise at most to count - 1 -
                // i, leaving the slots above it to the items already handled. Example: five
                // children with z 0 to 4 and z 4 and 1 selected: z 4 stays at min(4, 5) = 4, while
                // z 1 goes to min(3, 2) = 2.
                int newIndex = Math.Min(count - 1 - i, Panel.GetZIndex(elements[i]) + 1);
                if (Panel.GetZIndex(elements[i]) != newIndex)
                {
                    commands.Add(new ElementZIndexChangedCommand(elements[i], Panel.GetZIndex(elements[i]), newIndex));
                    int oldIndex = Panel.GetZIndex(elements[i]);
                    Panel.SetZIndex(elements[i], newIndex);
                    // The element that held newIndex takes the mover's old value, a one-for-one
                    // swap; break stops after the first match, so only one other element moves.
                    foreach (Element item in CurrentSlide.Part.Children.OfType<Element>().Where(item => Panel.GetZIndex(item) == newIndex))
                    {
                        if (item != elements[i])
                        {
                            commands.Add(new ElementZIndexChangedCommand(item, Panel.GetZIndex(item), oldIndex));
                            Panel.SetZIndex(item, oldIndex);
                            break;
                        }
                    }
                }
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            return;
        }
        /// <summary>
        /// 置于顶层
        /// </summary>
        public ICommand BringToFront
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Selected items get the top block of z values in their current relative order
                    // and the rest are packed from 0 in theirs. Example: five items with z 1 and 3
                    // selected: z 0, 2, 4 become 0, 1, 2 and z 1, 3 become 3, 4. Each item gets a
                    // command, changed or not.
                    List<Element> selectedItems = CurrentSlide.Part.SelectionService.CurrentSelection.OrderBy(item =>
                           Panel.GetZIndex(item as Element))
                           .Select(item => item as Element).ToList<Element>();
                    List<Element> allItems = CurrentSlide.Part.Children.Cast<Element>().OrderBy(item =>
                           Panel.GetZIndex(item))
                           .Select(item => item).ToList<Element>();
                    int allIndex = 0;
                    int selectedIndex = 0;
                    var commands = new List<IGrowingCommand>();
                    foreach (Element item in allItems)
                    {
                        int oldIndex = Panel.GetZIndex(item);
                        if (selectedItems.Contains(item))
                        {
                            // count - selectedCount + k puts the k-th selected item, counting from
                            // the bottom, into the top block.
                            int zIndex = allItems.Count - selectedItems.Count + selectedIndex++;
                            commands.Add(new ElementZIndexChangedCommand(item, oldIndex, zIndex));
                            Panel.SetZIndex(item, zIndex);
                        }
                        else
                        {
                            int zIndex = allIndex++;
                            commands.Add(new ElementZIndexChangedCommand(item, oldIndex, zIndex));
                            Panel.SetZIndex(item, zIndex);
                        }
                    }
                    CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                }, HasCurrentSlide);
            }
        }
        /// <summary>
        /// 下移一层
        /// </summary>
        public ICommand SendBackward
        {
            get
            {
                return new RelayCommand(SendElementsBackward, CanMoveElementToNext);
            }
        }

        private bool CanMoveElementToNext()
        {
            return HasCurrentSlide();
        }
        /// <summary>
        /// Selected items are handled from the bottom up; the i-th may sink at most to i, so lower
        /// selected items keep their slots, and the displaced element swaps as in
        /// BringElementsForward. Example: z 0 and 3 selected: z 0 stays at max(0, -1) = 0, z 3 goes
        /// to max(1, 2) = 2 and swaps with the element at 2.
        /// </summary>
        private void SendElementsBackward()
        {
            List<Element> elements = CurrentSlide.Part.SelectionService.CurrentSelection.
                OrderBy(item => Panel.GetZIndex(item as Element)).Select(item => item as Element).ToList();
            List<IGrowingCommand> commands = new List<IGrowingCommand>();
            for (int i = 0; i < elements.Count; i++)
            {
                int newIndex = Math.Max(i, Panel.GetZIndex(elements[i]) - 1);
                if (Panel.GetZIndex(elements[i]) != newIndex)
                {
                    commands.Add(new ElementZIndexChangedCommand(elements[i], Panel.GetZIndex(elements[i]), newIndex));
                    int oldIndex = Panel.GetZIndex(elements[i]);
                    Panel.SetZIndex(elements[i], newIndex);
                    foreach (Element item in CurrentSlide.Part.Children.OfType<Element>().Where(item => Panel.GetZIndex(item) == newIndex))
                    {
                        if (item != elements[i])
                        {
                            commands.Add(new ElementZIndexChangedCommand(item, Panel.GetZIndex(item), oldIndex));
                            Panel.SetZIndex(item, oldIndex);
                            break;
                        }
                    }

                }
            }
            CurrentSlide.GrowingCommandFactory.Enqueue(commands);
            return;
        }
        /// <summary>
        /// 置于底层
        /// </summary>
        public ICommand SendToBack
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Selected items take z 0..k-1 in their relative order and the others start at
                    // k. Example: five items with z 2 and 4 selected: they become 0 and 1, while z
                    // 0, 1, 3 become 2, 3, 4.
                    List<Element> selectedItems = CurrentSlide.Part.SelectionService.CurrentSelection.OrderBy(item =>
                          Panel.GetZIndex(item as Element))
                          .Select(item => item as Element).ToList<Element>();
                    List<Element> allItems = CurrentSlide.Part.Children.Cast<UIElement>().OrderBy(item =>
                          Panel.GetZIndex(item as Element))
                          .Select(item => item as Element).ToList<Element>();
                    int allIndex = 0;
                    int selectedIndex = 0;
                    var commands = new List<IGrowingCommand>();
                    foreach (Element item in allItems)
                    {
                        int oldIndex = Panel.GetZIndex(item);
                        if (selectedItems.Contains(item))
                        {
                            int zIndex = selectedIndex++;
                            commands.Add(new ElementZIndexChangedCommand(item, oldIndex, zIndex));
                            Panel.SetZIndex(item, zIndex);
                        }
                        else
                        {
                            int zIndex = selectedItems.Count + allIndex++;
                            commands.Add(new ElementZIndexChangedCommand(item, oldIndex, zIndex));
                            Panel.SetZIndex(item, zIndex);
                        }
                    }
                    CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                }, HasCurrentSlide);
            }
        }

        /// <summary>
        /// 顶端对齐
        /// </summary>
        public ICommand AlignTop
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Alignment uses only top-level selected elements, those with an empty
                    // ParentID; the first in selection order is the reference, not the topmost
                    // one. The deferred query is re-run by Count, First and foreach, but it
                    // filters only on ParentID, so moving items does not change its result.
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        double first = Canvas.GetTop(elements.First());
                        foreach (var element in elements)
                        {
                            double offsetY = first - Canvas.GetTop(element);
                            // Each element's offset is applied to each item GetGroupMembers
                            // returns for it, so a group moves as a whole, and each move is
                            // recorded for undo. Example: reference top 50, element top 80: offset
                            // -30 moves its members up by 30.
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueY = Canvas.GetTop(item);
                                double newValueY = Canvas.GetTop(item) + offsetY;
                                commands.Add(new ElementTopChangedCommand(item, oldValueY, newValueY));
                                Canvas.SetTop(item, newValueY);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// Enabled with at least two top-level selected elements; the alignment and distribution
        /// commands all share it.
        /// </summary>
        private bool Align_Enabled()
        {
            if (CurrentSlide == null)
            {
                return false;
            }
            return CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty).Count() > 1;
        }
        /// <summary>
        /// 垂直居中对齐
        /// </summary>
        public ICommand AlignVerticalCenters
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        // Vertical centers are top plus half the height. Example: reference top 10
                        // height 40 gives 30; an element at top 100 height 20 has center 110 and
                        // moves by -80.
                        double first = Canvas.GetTop(elements.First()) + elements.First().Height / 2;
                        foreach (var element in elements)
                        {
                            double offsetY = first - (Canvas.GetTop(element) + element.Height / 2);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueY = Canvas.GetTop(item);
                                double newValueY = Canvas.GetTop(item) + offsetY;
                                commands.Add(new ElementTopChangedCommand(item, oldValueY, newValueY));
                                Canvas.SetTop(item, newValueY);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 底端对齐
        /// </summary>
        public ICommand AlignBottom
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        // Bottom edges are top plus height; each element moves by the difference
                        // to the reference's bottom edge.
                        double first = Canvas.GetTop(elements.First()) + elements.First().Height;
                        foreach (var element in elements)
                        {
                            double offsetY = first - (Canvas.GetTop(element) + element.Height);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueY = Canvas.GetTop(item);
                                double newValueY = Canvas.GetTop(item) + offsetY;
                                commands.Add(new ElementTopChangedCommand(item, oldValueY, newValueY));
                                Canvas.SetTop(item, newValueY);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 左对齐
        /// </summary>
        public ICommand AlignLeft
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        // The horizontal alignments repeat the vertical logic with Canvas.Left and
                        // Width, recorded as ElementLeftChangedCommand.
                        double first = Canvas.GetLeft(elements.First());
                        foreach (var element in elements)
                        {
                            double offsetX = first - Canvas.GetLeft(element);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueX = Canvas.GetLeft(item);
                                double newValueX = Canvas.GetLeft(item) + offsetX;
                                commands.Add(new ElementLeftChangedCommand(item, oldValueX, newValueX));
                                Canvas.SetLeft(item, newValueX);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 水平居中对齐
        /// </summary>
        public ICommand AlignHorizontalCenters
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        // Horizontal center is left plus half the width, matched to the first
                        // element's center.
                        double first = Canvas.GetLeft(elements.First()) + elements.First().Width / 2;
                        foreach (var element in elements)
                        {
                            double offsetX = first - (Canvas.GetLeft(element) + element.Width / 2);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueX = Canvas.GetLeft(item);
                                double newValueX = Canvas.GetLeft(item) + offsetX;
                                commands.Add(new ElementLeftChangedCommand(item, oldValueX, newValueX));
                                Canvas.SetLeft(item, newValueX);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        public ICommand AlignRight
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty);
                    if (elements.Count() > 1)
                    {
                        var commands = new List<IGrowingCommand>();
                        // Right edges are left plus width, matched to the first element's right
                        // edge.
                        double first = Canvas.GetLeft(elements.First()) + elements.First().Width;
                        foreach (var element in elements)
                        {
                            double offsetX = first - (Canvas.GetLeft(element) + element.Width);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueX = Canvas.GetLeft(item);
                                double newValueX = Canvas.GetLeft(item) + offsetX;
                                commands.Add(new ElementLeftChangedCommand(item, oldValueX, newValueX));
                                Canvas.SetLeft(item, newValueX);
                            }
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 横向分布
        /// </summary>
        public ICommand DistributeHorizontal
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Elements are ordered by their left edge; OrderBy buffers its input when
                    // enumeration starts, so the order fixed at the start of each loop is not
                    // disturbed by the moves made inside it.
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty).
                        Select(item => new { item = item, itemLeft = Canvas.GetLeft(item) }).OrderBy(d => d.itemLeft).Select(d => d.item);
                    if (elements.Count() > 1)
                    {
                        double minX = double.MaxValue;
                        double maxX = double.MinValue;
                        double elementsWidth = 0;
                        foreach (var element in elements)
                        {
                            minX = Math.Min(minX, Canvas.GetLeft(element));
                            maxX = Math.Max(maxX, Canvas.GetLeft(element) + element.Width);
                            elementsWidth += element.Width;
                        }
                        // The gap is the span from the leftmost left edge to the rightmost right
                        // edge minus the summed widths, shared among n - 1 gaps and floored at 0,
                        // so overlapping sets are laid edge to edge. Example: lefts 0, 30, 90 with
                        // width 10 each: span 100, widths 30, space 35, new lefts 0, 45, 90.
                        double space = Math.Max(0, (maxX - minX - elementsWidth) / (elements.Count() - 1));
                        double left = Canvas.GetLeft(elements.First());
                        var commands = new List<IGrowingCommand>();
                        foreach (var element in elements)
                        {
                            double offsetX = left - Canvas.GetLeft(element);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueX = Canvas.GetLeft(item);
                                double newValueX = Canvas.GetLeft(item) + offsetX;
                                commands.Add(new ElementLeftChangedCommand(item, oldValueX, newValueX));
                                Canvas.SetLeft(item, newValueX);
                            }
                            // The next element starts after this one's width plus the gap; the
                            // first element stays where it is.
                            left += element.Width + space;
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }

        /// <summary>
        /// 纵向分布
        /// </summary>
        public ICommand DistributeVertical
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var elements = CurrentSlide.Part.SelectionService.CurrentSelection.OfType<Element>().Where(item => item.ParentID == string.Empty).
                        Select(item => new { item = item, itemTop = Canvas.GetTop(item) }).OrderBy(d => d.itemTop).Select(d => d.item);
                    if (elements.Count() > 1)
                    {
                        double minY = double.MaxValue;
                        double maxY = double.MinValue;
                        double elementsHeight = 0;
                        foreach (var element in elements)
                        {
                            minY = Math.Min(minY, Canvas.GetTop(element));
                            maxY = Math.Max(maxY, Canvas.GetTop(element) + element.Height);
                            elementsHeight += element.Height;
                        }
                        // Vertical distribution uses tops and heights the same way. Example: tops
                        // 0, 50, 60 with height 20 each: span 80, heights 60, space 10, new tops
                        // 0, 30, 60.
                        double space = Math.Max(0, (maxY - minY - elementsHeight) / (elements.Count() - 1));
                        double top = Canvas.GetTop(elements.First());
                        var commands = new List<IGrowingCommand>();
                        foreach (var element in elements)
                        {
                            double offsetY = top - Canvas.GetTop(element);
                            foreach (Element item in CurrentSlide.Part.SelectionService.GetGroupMembers(element))
                            {
                                double oldValueY = Canvas.GetTop(item);
                                double newValueY = Canvas.GetTop(item) + offsetY;
                                commands.Add(new ElementTopChangedCommand(item, oldValueY, newValueY));
                                Canvas.SetTop(item, newValueY);
                            }
                            top += element.Height + space;
                        }
                        CurrentSlide.GrowingCommandFactory.Enqueue(commands);
                    }
                }, Align_Enabled);
            }
        }
    }
}

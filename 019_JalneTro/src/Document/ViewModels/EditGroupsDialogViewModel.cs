/*
 * Dialog view model for editing, ordering, adding and removing template groups. ShowDialog loads
 * the user languages and template groups from the repository into GroupItem objects and shows the
 * dialog through the base class. On OK it copies Id, Sort and names back onto service groups and
 * saves them. Move, add and remove keep each group's Sort equal to its list index and replace
 * Groups with a new sorted list, clearing SelectedGroupIndex to -1 before the change and setting
 * it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using JalneTro.Controls.Helper;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using static JalneTro.Document.Views.EditGroupsDialog;

namespace JalneTro.Document.ViewModels
{
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public class EditGroupsDialogViewModel : DialogServiceBase
  {
    [Import]
    private IMessageService messageService;

    private readonly IRepositoryProxy repository;

    [ImportingConstructor]
    public EditGroupsDialogViewModel(IRepositoryProxy repository)
    {
      this.repository = repository;

      MoveGroupUpCommand    = new DelegateCommand(MoveGroupUp, CanMoveGroupUp) ;
      MoveGroupDownCommand  = new DelegateCommand(MoveGroupDown, CanMoveGroupDown);
      AddGroupCommand       = new DelegateCommand(AddGroup);
      RemoveGroupCommand    = new DelegateCommand(RemoveGroup, CanRemoveGroup);
    }

    /// <summary>
    /// Valid when every group has at least one non-blank name in any language; an empty Groups list
    /// counts as valid.
    /// </summary>
    protected override bool ArePropertiesValid()
    {
      return Groups.TrueForAll(x => x.Names.Any(n => !string.IsNullOrWhiteSpace(n.Value)));
    }


    private List<GroupItem> groups;

    public DelegateCommand MoveGroupUpCommand { get; set; }
    public DelegateCommand MoveGroupDownCommand { get; set; }
    public DelegateCommand AddGroupCommand { get; set; }
    public DelegateCommand RemoveGroupCommand { get; set; }

    public List<GroupItem> Groups
    {
      get
      {
        return groups;
      }
      set
      {
        groups = value;
        RaisePropertyChanged(() => Groups);
      }
    }

    public List<LanguageItem> Languages { get; set; }

    /// <summary>
    /// Requires Languages to be set, which ShowDialog does first; if no item matches the configured
    /// LCID and none is flagged default, First throws on an empty list.
    /// </summary>
    public LanguageItem DefaultLanguage
    {
      get
      {
        int defaultLcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultUiLanguageId;

        // Get item with current UI LCID...
        LanguageItem result = Languages.FirstOrDefault(l => l.Culture.LCID == defaultLcid);

        if (result == null)
        {
          // or use default UI language...
          result = Languages.FirstOrDefault(x => x.IsDefault)
                    // or take the first item. There should be at least 1.
                    ?? Languages.First();
        }

        return result;
      }
    }

    private int selectedGroupIndex;

    /// <summary>
    /// Every change re-evaluates all four commands, so the move and remove buttons follow the
    /// selection.
    /// </summary>
    public int SelectedGroupIndex
    {
      get
      {
        return selectedGroupIndex;
      }

      set
      {
        selectedGroupIndex = value;
        RaisePropertyChanged(() => SelectedGroupIndex);

        MoveGroupUpCommand.RaiseCanExecuteChanged();
        MoveGroupDownCommand.RaiseCanExecuteChanged();
        AddGroupCommand.RaiseCanExecuteChanged();
        RemoveGroupCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Swaps Sort values with the previous group, then sorts. Example: with index 2 selected, that
    /// group gets Sort 1 and the one at 1 gets Sort 2, and after sorting the selection moves to 1.
    /// </summary>
    public void MoveGroupUp()
    {
      if (CanMoveGroupUp() == false) return;

      int currentIndex = selectedGroupIndex;
      SelectedGroupIndex = -1;

      Groups[currentIndex].Sort = currentIndex - 1;
      Groups[currentIndex - 1].Sort = currentIndex;

      Groups = Groups.OrderBy(g => g.Sort).ToList();

      SelectedGroupIndex = currentIndex - 1;
    }

    /// <summary>
    /// False for the first row and for no selection (-1).
    /// </summary>
    public bool CanMoveGroupUp()
    {
      return SelectedGroupIndex > 0;
    }

    public void MoveGroupDown()
    {
      if (CanMoveGroupDown() == false) return;

      int currentIndex = selectedGroupIndex;
      SelectedGroupIndex = -1;

      Groups[currentIndex].Sort = currentIndex + 1;
      Groups[currentIndex + 1].Sort = currentIndex;

      Groups = Groups.OrderBy(g => g.Sort).ToList();

      SelectedGroupIndex = currentIndex + 1;
    }

    public bool CanMoveGroupDown()
    {
      // Needed because -1 would otherwise pass the bound check below whenever the list is not
      // empty.
      if (SelectedGroupIndex == -1) return false;
      return SelectedGroupIndex < Groups.Count - 1;
    }

    /// <summary>
    /// Appends a group with an empty name per language. Sort is read from Count before Add runs, so
    /// a list of 3 gives the new group Sort 3, its final index. Its blank names make
    /// ArePropertiesValid false, which is why OK is re-evaluated here and on every name change.
    /// </summary>
    public void AddGroup()
    {
      SelectedGroupIndex = -1;

      var names = new Dictionary<int, string>();

      Languages.ForEach(l => names[l.Culture.LCID] = string.Empty);

      Groups.Add(new GroupItem()
      {
        Id = Guid.NewGuid(),
        Sort = Groups.Count,
        Removable = true,
        Language = DefaultLanguage,
        Languages = Languages,
        Names = names,
        NameChangedEvent = () =>
        {
          OkCommand.RaiseCanExecuteChanged();
        }
      });

      Groups = Groups.OrderBy(g => g.Sort).ToList();

      SelectedGroupIndex = Groups.Count - 1;

      OkCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// If the group has published templates, the user must confirm a question showing their count;
    /// declining leaves everything unchanged.
    /// </summary>
    public void RemoveGroup()
    {
      if (CanRemoveGroup() == false) return;

      var currentGroup = Groups[SelectedGroupIndex];

      var templates = repository.GetPublishedTemplatesOfGroupOrdered(currentGroup.Id);

      if (templates.Any() && !messageService.Question(JalneTro.Core.Resources.WindowTemplateGroupQuestionTitle, string.Format(JalneTro.Core.Resources.WindowTemplateGroupQuestionDelete, templates.Count)))
      {
        return;
      }

      int currentIndex = selectedGroupIndex;
      SelectedGroupIndex = -1;

      // Removal matches on Sort, relying on Sort equalling the index, and the remaining groups are
      // renumbered from 0. Example: removing index 3 of 5 leaves Sorts 0 to 3 and selects index 2.
      Groups = Groups.Where(g => g.Sort != currentIndex).OrderBy(g => g.Sort).ToList();

      int index = 0;
      Groups.ForEach(g => g.Sort = index++);

      SelectedGroupIndex = Math.Max(currentIndex - 1, 0);

      OkCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Index 0 is never removable, nor is any group whose Removable is false, which ShowDialog sets
    /// for the recent and favourites groups.
    /// </summary>
    public bool CanRemoveGroup()
    {
      return Groups.Count > 0 && SelectedGroupIndex > 0 && SelectedGroupIndex < Groups.Count && Groups[SelectedGroupIndex].Removable == true;
    }

    public bool? ShowDialog(string url)
    {
      var languages = repository.Languages.Where(l => l.IsUserLanguage == true)
                                          .OrderBy(x => x.Sort)
                                          .Select(x => (new System.Globalization.CultureInfo(x.LCID), x.IsDefaultUiLanguage));

      // Must be assigned before the group projection below, because each item reads
      // DefaultLanguage, which searches this list.
      Languages = JalneTro.Controls.Helper.LanguageItem.CreateLanguageItems(languages, LanguageItem.LanguageType.Ui).ToList();

      var salesTemplateGroups = repository.GetTemplateGroups().ToList();

      int sort = 0;

      // The projection is lazy; the sort counter advances only when ToList runs, giving the groups
      // Sort 0, 1, 2 and so on in repository order.
      var groups = salesTemplateGroups.Select(tg => new GroupItem()
      {
        Id = tg.Id,
        Names = new Dictionary<int, string>(tg.Names),
        Removable = tg.IsRecentGroup == false && tg.IsFavouritesGroup == false,
        Language = DefaultLanguage,
        Sort = sort++,
        Languages = Languages,
        NameChangedEvent = () =>
        {
          OkCommand.RaiseCanExecuteChanged();
        }
      });

      Groups = new List<GroupItem>(groups.ToList());

      EnsureContainsDefaultLanguageName();

      var result = base.ShowDialog(url);

      if (result == true)
      {
        // force OK when active editor was not committed yet
        EnsureContainsDefaultLanguageName();

        // Existing service groups are matched by Id and updated in place; groups added in the
        // dialog get a new TemplateGroup. Only the groups still in the list are passed to
        // SaveTemplateGroups.
        var serviceGroups = repository.GetTemplateGroups();
        var groupResult = new List<JalneTro.Core.JalneTroService.TemplateGroup>();

        foreach (var group in Groups)
        {
          var serviceGroup = serviceGroups.SingleOrDefault(x => x.Id == group.Id) ?? new JalneTro.Core.JalneTroService.TemplateGroup();

          serviceGroup.Id = group.Id;
          serviceGroup.Sort = group.Sort;
          serviceGroup.Name = group.Name;
          serviceGroup.Names = group.Names;

          groupResult.Add(serviceGroup);
        }

        repository.SaveTemplateGroups(groupResult);
      }

      return result;
    }

    /// <summary>
    /// Adds the default UI LCID to each group's names if missing and fills a blank entry with the
    /// first non-blank name. Example: Names {1033: "Sales", 1031: ""} with default 1031 becomes
    /// 1031: "Sales". Each group needs at least one non-blank name, the condition
    /// ArePropertiesValid checks.
    /// </summary>
    private void EnsureContainsDefaultLanguageName()
    {
      var defaultLcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultUiLanguageId;

      foreach (var group in Groups)
      {
        if (!group.Names.ContainsKey(defaultLcid))
        {
          group.Names.Add(defaultLcid, string.Empty);
        }

        if (string.IsNullOrWhiteSpace(group.Names[defaultLcid]))
        {
          var values = group.Names.Where(x => !string.IsNullOrWhiteSpace(x.Value)).ToArray();

          group.Names[defaultLcid] = values.First().Value;
        }
      }
    }
  };
}

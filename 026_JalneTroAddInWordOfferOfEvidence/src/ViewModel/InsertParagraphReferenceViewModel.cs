/*
 * Drives the insert-paragraph-reference dialog: Search clears the results, raises Searching and
 * asks the controller to find paragraphs matching Filter, among either all paragraphs or only
 * numbered ones. Result batches and the finish signal arrive through callbacks that are posted to
 * the dispatcher captured at construction, so changes to the collection and the flags run on that
 * thread. Visibility and enabled-state properties are derived from Searching, the result count and
 * the filter. The reference pattern is stored in its formatted form and shown in a readable form
 * converted through SingletonProvider.PRefPatternMap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.Core.Settings;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
   public class InsertParagraphReferenceViewModel : NotificationObject
   {
      private string instructionText;
      private string noItemsFountText;
      private ParagraphViewModel selectedParagraph;
      private bool searching;
      private readonly InsertParagraphRefController controller;
      private readonly Dispatcher dispatcher;
      private string filter = "";
      private ObservableCollection<ParagraphViewModel> foundParagraphs = new ObservableCollection<ParagraphViewModel>();
      private bool includeAllParagraphs = true;
      private ImageSource searchImage = SingletonProvider.SearchIcon;
      private string pRefPattern = Resources.PRefPatternDefault;

      public InsertParagraphReferenceViewModel(InsertParagraphRefController controller)
      {
         this.controller = controller;
         // Captures the dispatcher of the constructing thread; constructing on the UI thread is
         // what lets the search callbacks update the bound collection.
         dispatcher = Dispatcher.CurrentDispatcher;
         UpdateTexts();
      }

      public ParagraphViewModel SelectedParagraph
      {
         get { return selectedParagraph; }
         set
         {
            selectedParagraph = value;
            RaisePropertyChanged(() => SelectedParagraph);
            RaisePropertyChanged(() => HasSelectedParagraph);
         }
      }

      public bool HasSelectedParagraph
      {
         get { return selectedParagraph != null; }
      }

      /// <summary>
      /// The two messages exclude each other: "no items" needs a non-empty filter, the instruction
      /// an empty one, and both need an idle search with no results. Only the Searching setter
      /// re-announces them, so they are re-evaluated when a search starts or ends.
      /// </summary>
      public Visibility NoItemsFoundVisibility
      {
         get { return !searching && foundParagraphs.Count == 0 && !string.IsNullOrEmpty(filter) ? Visibility.Visible : Visibility.Collapsed; }
      }

      public Visibility InstructionVisibility
      {
         get { return !searching && foundParagraphs.Count == 0 && string.IsNullOrEmpty(filter) ? Visibility.Visible : Visibility.Collapsed; }
      }

      public ObservableCollection<ParagraphViewModel> FoundParagraphs
      {
         get { return foundParagraphs; }
         set
         {
            foundParagraphs = value;
            RaisePropertyChanged(() => FoundParagraphs);
         }
      }

      public ImageSource SearchImage
      {
         get { return searchImage; }
      }

      public string Filter
      {
         get { return filter; }
         set
         {
            filter = value;
            RaisePropertyChanged(() => Filter);
         }
      }

      public bool Searching
      {
         get { return searching; }
         set
         {
            searching = value;
            RaisePropertyChanged(() => Searching);
            RaisePropertyChanged(() => NotSearching);
            RaisePropertyChanged(() => NoItemsFoundVisibility);
            RaisePropertyChanged(() => InstructionVisibility);
            RaisePropertyChanged(() => SearchProgressBar);
         }
      }

      public bool NotSearching
      {
         get { return !searching; }
      }

      public Visibility SearchProgressBar
      {
         get { return !searching ? Visibility.Collapsed : Visibility.Visible; }
      }

      public bool IncludeAllParagraphs
      {
         get { return includeAllParagraphs; }
         set
         {
            includeAllParagraphs = value;
            // Switching the mode swaps the instruction and no-items texts to match.
            UpdateTexts();
            RaisePropertyChanged(() => IncludeAllParagraphs);
         }
      }

      private void UpdateTexts()
      {
         if (includeAllParagraphs)
         {
            InstructionText = Resources.InsertParagraphReferenceViewInstructionAllParagraphs;
            noItemsFountText = Resources.InsertParagraphReferenceViewNoItemsFoundAllParagraphs;
         }
         else
         {
            InstructionText = Resources.InsertParagraphReferenceViewInstructionOnlyNumbered;
            noItemsFountText = Resources.InsertParagraphReferenceViewNoItemsFoundOnlyNumbered;
         }
      }

      /// <summary>
      /// The readable and stored forms share one field: the getter converts the stored pattern back
      /// with Unformat, the setter stores Format of the typed text, and either setter announces
      /// both properties.
      /// </summary>
      public string PRefPatternReadable
      {
         get { return SingletonProvider.PRefPatternMap.Unformat(pRefPattern); }
         set
         {
            pRefPattern = SingletonProvider.PRefPatternMap.Format(value);
            RaisePropertyChanged(() => PRefPatternReadable);
            RaisePropertyChanged(() => PRefPattern);
         }
      }

      public string PRefPattern
      {
         get { return pRefPattern; }
         set
         {
            pRefPattern = value;
            RaisePropertyChanged(() => PRefPatternReadable);
            RaisePropertyChanged(() => PRefPattern);
         }
      }

      public string InstructionText
      {
         get { return instructionText; }
         set
         {
            instructionText = value;
            RaisePropertyChanged(() => InstructionText);
         }
      }

      public string NoItemsFountText
      {
         get { return noItemsFountText; }
         set
         {
            noItemsFountText = value;
            RaisePropertyChanged(() => NoItemsFountText);
         }
      }

      internal void Search()
      {
         // The old selection is not cleared here, so AddToResults keeps it and selects the first
         // result only when nothing was selected.
         FoundParagraphs.Clear();
         Searching = true;
         // Both callbacks use BeginInvoke on the same dispatcher at the same priority, so they run
         // in the order the controller invokes them, and Searching turns false after any earlier
         // result batches have been added.
         controller.FindAsync(filter, includeAllParagraphs, results => { dispatcher.BeginInvoke(new Action<IEnumerable<ParagraphViewModel>>(AddToResults), results); }, () => { dispatcher.BeginInvoke(new Action(SearchFinished)); });
      }

      private void AddToResults(IEnumerable<ParagraphViewModel> paragraphs)
      {
         foreach (var paragraph in paragraphs)
         {
            foundParagraphs.Add(paragraph);
         }
         if (selectedParagraph == null)
         {
            SelectedParagraph = FoundParagraphs.First();
         }
      }

      private void SearchFinished()
      {
         Searching = false;
      }

      internal void CancelSearch()
      {
         // Stopping is left to the controller; Searching is reset only by SearchFinished.
         controller.Stop();
      }
   }
}

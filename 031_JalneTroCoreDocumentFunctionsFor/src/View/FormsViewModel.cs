/*
 * Builds a form dialog's view model from a wizard page configuration and drives its validation
 * through a parsed JavaScript expression. CreateFromConfig parses the page script, turns each
 * configured element of each group into a view model, drops hidden fields and registers
 * value-bearing fields by id. The API object made in the constructor lets the script read field
 * values and set their validation results. A Value change on a registered field runs oo_onchange
 * for that id, and oo_validateAll runs once after the model is built. OK closes the dialog only
 * when every registered field is valid.
 */
namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    using System.Collections.Generic;
    using System.Linq;
    using JalneTro.Scripting;
    using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
    using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
    using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;
    using JalneTro.Server.CoreDocumentFunctions.Forms.Validation;
    using JalneTro.UI.Components.Infrastructure;

    public class FormsViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed to every script call; its callbacks read _fieldElements when they run, so fields
        /// registered after construction are still visible to the script.
        /// </summary>
        private readonly FormsApiObject _api;

        /// <summary>
        /// Set only in CreateFromConfig and reused for every later script call.
        /// </summary>
        private JavaScriptExpression _validation;

        /// <summary>
        /// Keyed by FieldId; Dictionary.Add throws on a duplicate key, so two configured fields
        /// sharing an id make CreateFromConfig fail.
        /// </summary>
        private readonly Dictionary<string, FieldElementViewModel> _fieldElements =
            new Dictionary<string, FieldElementViewModel>();

        private readonly List<GroupViewModel> _groupsToDisplay = new List<GroupViewModel>();

        /// <summary>
        /// Starts true; a failed OK press sets it false, and nothing in this class sets it back.
        /// </summary>
        private bool _initial = true;

        public FormsViewModel()
        {
            this._api = new FormsApiObject(
                id =>
                {
                    // Returns a found flag with the value, so the script can tell an unknown id
                    // from a field whose value is null; hidden and info elements are never
                    // registered and yield (false, null).
                    if (this._fieldElements.TryGetValue(id, out var value))
                    {
                        return (true, value.Value);
                    }

                    return (false, null);
                },
                (id, isValid) =>
                {
                    // An unknown id is ignored instead of throwing.
                    if (this._fieldElements.TryGetValue(id, out var element))
                    {
                        element.ValidationResult = isValid;
                    }
                });

            this.OkCommand = new UiCommand<IWindowWithDialogResult>(this.OkCommand_Execute);
        }

        private void OkCommand_Execute(IWindowWithDialogResult window)
        {
            // Only registered fields count, and All is true on an empty set, so a form with no
            // value fields closes at once.
            if (this.AreAllElementsValid())
            {
                window.DialogResult = true;
            }
            else
            {
                this.Initial = false;
            }
        }
        
        private bool AreAllElementsValid()
        {
            // Uses the results from the last script run; no new validation happens here.
            return this._fieldElements.Values.All(e => e.ValidationResult);
        }
        
        public static FormsViewModel CreateFromConfig(FormsWizardPage wizardPage)
        {
            var result = new FormsViewModel();
            

            result._validation = JavascriptEnvironment.ParseExpression(wizardPage.RuntimeJS);

            foreach (var group in wizardPage.Configuration.GetAllBaseElementsInGroups())
            {
                var elementsToDisplay = new List<BaseElementViewModel>();

                foreach (var baseElement in group.Children)
                {
                    var elementViewModel = CreateBaseElementViewModel(baseElement, result);
                    
                    // Null marks a hidden field, which is left out of both the display and the id
                    // lookup used by the script.
                    if (elementViewModel != null)
                    {
                        elementsToDisplay.Add(elementViewModel);

                        if (elementViewModel is FieldElementViewModel fieldElem)
                        {
                            result.AddFieldElement(fieldElem);
                        }

                    }
                }
                
                // A group is still added when all its children were hidden, giving an empty group.
                var groupViewModel = new GroupViewModel(elementsToDisplay, group.Title);
                result.AddGroup(groupViewModel);
            }
            
            // Runs after every field is registered, so the script can reach all fields when
            // setting the initial validation results.
            result.ValidateAll();

            return result;
        }
        
        private static BaseElementViewModel CreateBaseElementViewModel(BaseElement baseElement, FormsViewModel formsViewModel)
        {
            switch (baseElement)
            {
                // Do not Display Hidden fields
                case HiddenText _:
                case HiddenYesNo _:
                case HiddenDate _:
                case HiddenChoice _:
                    return null;
                case Text text:
                    return TextElementViewModel.CreateFromConfig(formsViewModel, text);
                case YesNo yesNo:
                    return YesNoElementViewModel.CreateFromConfig(formsViewModel, yesNo);
                case Info info:
                    return InfoElementViewModel.CreateFromConfig(formsViewModel, info);
                case Choice choice:
                    return ChoiceElementViewModel.CreateFromConfig(formsViewModel, choice);
                case Date date:
                    return DateElementViewModel.CreateFromConfig(formsViewModel, date);
                default:
                    // Any element type not matched above throws, so a new BaseElement subtype
                    // needs its own case here.
                    throw new System.NotSupportedException("Error in CreateBaseElementViewModel: Unknown type " + baseElement.GetType().FullName + " that is based on BaseElement.");
            }
        }

        public IEnumerable<GroupViewModel> GroupsToDisplay=>this._groupsToDisplay;

        private void AddGroup(GroupViewModel groupViewModel)
        {
            this._groupsToDisplay.Add(groupViewModel);
        }

        private void AddFieldElement(FieldElementViewModel fieldElement)
        {
            // Only Value changes on this field reach the script; other property changes are
            // filtered out in the handler.
            fieldElement.PropertyChanged += ValueElement_PropertyChanged;

            this._fieldElements.Add(fieldElement.FieldId, fieldElement);
        }
        
        private void ValueElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The cast holds because this handler is attached only in AddFieldElement.
            FieldElementViewModel ve = (FieldElementViewModel) sender;
            
            if (e.PropertyName == nameof(FieldElementViewModel.Value))
            {
                this.ExecuteValidation(ve.FieldId);
            }
        }

        private void ValidateAll()
        {
            JavascriptEnvironment.CallAction("oo_validateAll", this._api, this._validation);
        }

        private void ExecuteValidation(string fieldId)
        {
            // The field id goes in as the extra script argument, so the script can limit its check
            // to the changed field.
            JavascriptEnvironment.CallAction("oo_onchange", this._api, this._validation, additionalObjects: null,
                fieldId);
        }

        public IEnumerable<BaseElementViewModel> GetAllBaseElementViewModels()
        {
            // Flattens groups in display order; hidden fields are absent because they never
            // reached a group.
            return this.GroupsToDisplay.SelectMany(x => x.ElementsToDisplay);
        }

        public UiCommand<IWindowWithDialogResult> OkCommand
        {
            get;
        }

        public bool Initial
        {
            get => this._initial;
            set => this.RaisePropertyChanged(ref this._initial, value, nameof(this.Initial));
        }
    }
    
    public class GroupViewModel
    {
        private readonly BaseElementViewModel[] _elementsToDisplay;
        
        public GroupViewModel(IEnumerable<BaseElementViewModel> elementsToDisplay, string groupTitle)
        {
            // Copies the sequence so later changes to the caller's list do not change the group.
            this._elementsToDisplay = elementsToDisplay.ToArray();
            this.GroupTitle = groupTitle;
        }

        public IEnumerable<BaseElementViewModel> ElementsToDisplay => this._elementsToDisplay;

        public string GroupTitle
        {
            get;
        }
    }
    
    public class InfoElementViewModel: BaseElementViewModel
    {
        public InfoElementViewModel(FormsViewModel mainViewModel, string text)
        {
            this.Text = text;
        }
        
        public string Text { get; }

        internal static InfoElementViewModel CreateFromConfig(FormsViewModel mainViewModel, Info info)
        {
            return new InfoElementViewModel(mainViewModel, info.Text);
        }
    }
    
    public class TextElementViewModel: FieldElementViewModel
    {
        public TextElementViewModel(FormsViewModel mainViewModel, string fieldId, string description, string label, string validationMessage, string value, bool multiLine) 
            : base(mainViewModel, fieldId, description, label, validationMessage, value)
        {
            this.MultiLine = multiLine;
        }
        
        public bool MultiLine { get; set; }
        
        internal static TextElementViewModel CreateFromConfig(FormsViewModel mainViewModel, Text text)
        { 
            // Copies the configured text settings, including the multi-line flag, into a new field
            // view model.
            return new TextElementViewModel(mainViewModel, text.Id, text.Description, text.Label, text.ValidationMessage, text.Value, text.MultiLine);
        }
    }
    
    public class YesNoElementViewModel : FieldElementViewModel
    {
        public YesNoElementViewModel(FormsViewModel mainViewModel, string fieldId, string description, string label, string validationMessage, bool value)
            : base(mainViewModel, fieldId, description, label,validationMessage, value)
        {
        }
        
        internal static YesNoElementViewModel CreateFromConfig(FormsViewModel mainViewModel, YesNo yesNo)
        {
            return new YesNoElementViewModel(mainViewModel, yesNo.Id, yesNo.Description, yesNo.Label, yesNo.ValidationMessage, yesNo.Value);
        }
    }
}

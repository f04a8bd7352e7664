/*
 * View model for one search field that mirrors its text into a shared EgdvQuery. Setting Value
 * raises a change, and the overridden RaisePropertyChanged first updates, adds or removes the
 * query entry with the same Key, deriving the operator from wildcard characters and stripping
 * them. It then calls back the owner. Instances built only from a key and value have no query and
 * raise no notifications at all.
 */
using System;
using System.Linq;
using ElvoVo;
using JalneTro.Shared.Helper;
using Microsoft.Practices.Prism.ViewModel;
using AddressProvider.EGDVAddressProvider.Client;

namespace AddressProvider.EGDVAddressProvider.ViewModels;

public class PropertyViewModel : NotificationObject
{
    static ResourceByStringLookupBase _resourceLookup = new ResourceByStringLookup();

    readonly EgdvQuery? query = null;
    Action<string>? propertyChangeEvent = null;
    string? value = null;

    public string? Key { get; set; } = null;
    public string? Description { get; set; } = null;
    public string? Label { get; set; } = null;
    public int Position { get; set; }
    public int ControlWith { get; set; }
    public AccessType AccessType { get; set; }
    public PropertyDataType DataType { get; set; }
    public PropertyOperator Operator { get; set; }

    public string? Value {
        get => value;
        set {
            if (value == this.value)
                return;
            this.value = value;
            RaisePropertyChanged(() => Value!);
        }
    }

    public PropertyViewModel(string key, string value)
    {
        Key = key;
        this.value = value;
    }

    public PropertyViewModel(EgdvProperty property, EgdvQuery query, Action<string> propertyChangeEvent)
    {
        this.query = query;
        this.propertyChangeEvent = propertyChangeEvent;

        Key = property.Key;
        // Fields after the first (Position above 0) get the prefix "Und ". The text comes from the
        // resource named "Search" plus Key, so Key "Rufname" looks up "SearchRufname".
        Label = (property.Position > 0 ? "Und " : "") + _resourceLookup.GetStringOrNull("Search" + Key)!+ " =";
        Description = property.Description;
        Position = property.Position;
        AccessType = property.AccessType;
        DataType = property.DataType;
        Description = property.Description;
        Operator = PropertyOperator.Equal;

        ControlWith = 200;
    }

    protected override void RaisePropertyChanged(string propertyName)
    {
        if (query == null)
            return;

        EgdvProperty? p = query.FirstOrDefault(x => x.Key == Key);

        // Empty text removes the entry, so the query only ever holds filled fields.
        if (string.IsNullOrEmpty(value))
        {
            if (p != null)
                query.Remove(p);
        }
        else
        {
            // The operator is read from the raw text before cleaning: "Mei*" gives Like with value
            // "Mei", and "<1990" gives LessThan with "1990".
            PropertyOperator propertyOperator = EvalOperator(value!);
            string cleanedValue = CleanValue(value!);
            if (p != null)
            {
                p.Value = cleanedValue;
                p.Operator = propertyOperator;
            }
            else
            {
                query.Add(new EgdvProperty
                {
                    Key = Key,
                    Value = cleanedValue,
                    Operator = propertyOperator
                });
            }
        }

        // The owner is notified only after the query has changed, so its CanExecute check sees the
        // new entries.
        propertyChangeEvent!.Invoke(Key!);
        base.RaisePropertyChanged(propertyName);
    }

    private string CleanValue(string value)
    {
        // Strips every operator character, plus "_" and "=", anywhere in the text: "=Meier_"
        // becomes "Meier".
        return value
                .Replace("*", "")
                .Replace("<", "")
                .Replace(">", "")
                .Replace("_", "")
                .Replace("=", "")
                .Replace("?", "");
    }

    private PropertyOperator EvalOperator(string value)
    {
        // Checks run in the order *, <, >, ?, and the first match wins. Text with none of them
        // also gets Like, replacing the Equal set in the constructor on the first edit.
        if (value.Contains("*"))
            return PropertyOperator.Like;

        else if (value.Contains("<"))
            return PropertyOperator.LessThan;

        else if (value.Contains(">"))
            return PropertyOperator.GreaterThan;

        else if (value.Contains("?"))
            return PropertyOperator.Contains;

        return PropertyOperator.Like;
    }
}

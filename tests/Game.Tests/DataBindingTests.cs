/*
 * Checks that models built with Binding.init push their changes into UILabels whose observers sit
 * under the GameObject the model was registered on. Each test builds a model, places a label with
 * a keyed observer, hands the model and a found object to the DataBindingController singleton,
 * changes the model, and reads the label's text. StandInEngine is reset around every test, so
 * objects placed by one test are gone before the next.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AstroLords.Domain;
using AstroLords.UI.Oort;
using UnityEngine;
using Xunit;

// Models made by Binding.init report their changes to the observers under their object.
[Collection("Engine")]
public class DataBindingTests : IDisposable
{
    /// <summary>
    /// Resetting here and in Dispose means every test starts and ends with an empty StandInEngine
    /// scene.
    /// </summary>
    public DataBindingTests() { StandInEngine.Reset(); }

    public void Dispose() { StandInEngine.Reset(); }

    [Fact]
    public void AssigningABindablePropertyReachesTheLabelUnderTheModelsObject()
    {
        MissionModel model = Binding.init<MissionModel>();
        // The label sits under "Missions", the object the model is then registered on with
        // addModel.
        UILabel label = PlaceLabel("Missions/Pages/Count", "maxPages");
        BaseSingletonController<DataBindingController>.instance.addModel(model, StandInEngine.Find("Missions"));

        model.maxPages = 3;

        Assert.Equal("3", label.text);
    }

    [Fact]
    public void ALevelChangeInANestedLordIsReportedAsItsOwnersProperty()
    {
        LordInfo lord = Binding.init<LordInfo>();
        var skill = new SkillInfo(TreeSkillCategory.PILOT, "aim") { lord = lord };
        // Registers the skill as the lord's parent under the name "lord", which the label key
        // "lord.getLevel" on the skill goes through.
        Binding.setParentReference(lord, skill, "lord");
        UILabel label = PlaceLabel("Skill/Level", "lord.getLevel");
        BaseSingletonController<DataBindingController>.instance.addModel(skill, StandInEngine.Find("Skill"));

        // After the experience is added, the level is also assigned directly; the assertion
        // expects the label bound on the skill to read "4".
        lord.AddExperiance(0, 4);
        lord.getLevel = 4;

        Assert.Equal("4", label.text);
    }

    [Fact]
    public void DataChangedReannouncesAValueChangedInPlace()
    {
        TradeModel model = Binding.init<TradeModel>();
        model.CurrentProducts = new List<TradeProductInfo>();
        UILabel label = PlaceLabel("Trade/Products", "CurrentProducts.Count");
        BaseSingletonController<DataBindingController>.instance.addModel(model, StandInEngine.Find("Trade"));
        // Adding to the list changes it in place, so no property setter runs and the label still
        // holds the old count.
        model.CurrentProducts.Add(new TradeProductInfo(EntityType.Credits, "Credits", "credits", 5));

        // dataChanged re-announces the same list, and the label then reads its count of 1.
        model.CurrentProductsProperty.dataChanged();

        Assert.Equal("1", label.text);
    }

    // A label with a LabelObserverBehaviour whose serialized key is set, as a scene would hold it.
    internal static UILabel PlaceLabel(string path, string key)
    {
        UILabel label = StandInEngine.Place<UILabel>(path);
        var observer = StandInEngine.Place<LabelObserverBehaviour>(path);
        // The observer is disabled while its private _key is written by reflection, then enabled
        // again, so enabling happens with the key already set, as for an object loaded from a
        // scene.
        observer.enabled = false;
        typeof(BaseObserverBehaviour).GetField("_key", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(observer, key);
        observer.enabled = true;
        return label;
    }
}

/*
 * Holds one buff parsed from command data: a '/'-separated predicate, an additive and a
 * multiplicative value, whether it hits enemies, a source descriptor and an apply order. Static
 * helpers turn apply orders into strings and back, and format values and localized titles for
 * display, including color-tagged lines.
 */
using System.Collections.Generic;
using AstroLords.Domain.Account;
using AstroLords.Buffs;

#pragma warning disable 612

[System.Obsolete]
public class BuffsContainer
{
    public readonly bool IsEnemy;
    public readonly string[] BuffStrings;
    public float Multiplier;
    public float Addition;
    public BuffType Type = BuffType.Undefined;
    public BuffApplyOrder ApplyOrder = BuffApplyOrder.First;
    public readonly BuffableDescriptor Descriptor;

    /// <summary>
    /// Nothing in this class reads or writes this map.
    /// </summary>
    private static Dictionary<string, int> _attributeProcessingOrder;

    public BuffsContainer(Astrolords.Datatypes.CommandData data, bool isBuffConfigOrBuff)
    {
        if (data.ContainsKey("type"))
        {
            Type = BuffConfig.GetBuffType(data.GetString("type"));
        }

        IsEnemy = false;
        if (data.ContainsKey("enemy"))
            IsEnemy = data.GetBool("enemy");

        if (data.ContainsKey("name"))
            FullPredicate = data.GetString("name");
        else
            FullPredicate = data.ContainsKey("predicate") ? data.GetString("predicate") : "PREDICATE PARSING ERROR";

        // Empty pieces are dropped, so "/armor/ship/" gives ["armor", "ship"].
        BuffStrings = FullPredicate.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        
        if (data.ContainsKey("multiplier"))
            Multiplier = data.GetFloat("multiplier");
        
        if (data.ContainsKey("addition"))
            Addition = data.GetFloat("addition");

        if (data.ContainsKey("source"))
        {
            Descriptor = BuffableDescriptor.buffableDescriptorByCommandData(data.GetCommandData("source"));
        }

        // A missing or unparsed source falls back to a descriptor of type None.
        if (Descriptor == null)
        {
            Descriptor = new BuffableDescriptor(EntityType.None);
        }

        // Parse apply order
        if (data.ContainsKey("applyingOrder"))
        {
            // The raw value may be a number or a name; a failed cast to int falls back to parsing
            // the string, and unknown names map to First.
            try
            {
                int rawValue = ((int) data.GetRawValue("applyingOrder"));
                ApplyOrder = (BuffApplyOrder) rawValue;
            }
            catch (System.InvalidCastException)
            {
                ApplyOrder = StringToApplyOrder(((string)data.GetRawValue("applyingOrder")));
            }
        }
    }

    [System.Obsolete]
    public BuffsContainer(BuffsContainer inContainerToClone)
    {
        IsEnemy = inContainerToClone.IsEnemy;
        FullPredicate = inContainerToClone.FullPredicate;
        Multiplier = inContainerToClone.Multiplier;
        Addition = inContainerToClone.Addition;
        ApplyOrder = inContainerToClone.ApplyOrder;
        Type = inContainerToClone.Type;

        BuffStrings = FullPredicate.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        // The descriptor is not copied; the clone always gets one of type None.
        Descriptor = new BuffableDescriptor(EntityType.None);
    }

    [System.Obsolete]
    public BuffsContainer(string FullPredicate, float Addition, float Multiplier, BuffableDescriptor Descriptor)
    {
        this.FullPredicate = FullPredicate;
        this.Descriptor = Descriptor;
        this.Addition = Addition;
        this.Multiplier = Multiplier;

        BuffStrings = FullPredicate.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        Descriptor = new BuffableDescriptor(EntityType.None);
    }

    public string FullPredicate { get; private set; }

   

    /// <summary>
    /// Rebuilds the predicate from BuffStrings with a slash around each piece: ["a", "b"] gives
    /// "/a/b/", and an empty array gives "/".
    /// </summary>
    public void UpdateFullPredicate()
    {
        FullPredicate = "/";

        foreach (string str in BuffStrings)
        {
            FullPredicate += str + "/";
        }
    }

    public override string ToString()
    {
        // Example: predicate "/a/", addition 5 and multiplier 0.1 give "/a/ +5 +0.1%".
        return FullPredicate + " +" + Addition + " +" + Multiplier + "%";
    }

    public string localizedName { 
        get
        {
            return AstroLordsLocalization.getFormat("predicate_{0}_description", FullPredicate); 
        } 
    }
    
    public string getBuffValue 
    {
        get
        {
            return GetValue(Multiplier, Addition);
        }
    }

    /// <summary>
    /// Each nonzero part gets the sign from StringUtils and a whole-number value: multiplier 0.25
    /// shows as 25 percent followed by a space, then addition 10 as 10. Both zero give an empty
    /// string.
    /// </summary>
    public static string GetValue(float multiplier, float addition)
    {
        string buffValue = string.Empty;
        
        if (multiplier != 0)
        {
            buffValue += string.Format("{0}{1:f0}% ", StringUtils.signByValue(multiplier), multiplier*100);
        }
        if (addition != 0)
        {
            buffValue += string.Format("{0}{1:f0}", StringUtils.signByValue(addition), addition);
        }

        return buffValue;
    }

    [System.Obsolete]
    public float getFloatBuffValue 
    {
        // When both are set, the addition wins; a lone multiplier of 0.2 returns 20.
        get
        {
            float buffValue = 0;
            
            if (Multiplier != 0)
            {
                buffValue = Multiplier*100;
            }
            if (Addition != 0)
            {
                buffValue = Addition;
            }
            
            return buffValue;
        }
    }

    [System.Obsolete("Please use BuffConfigInfo")]
    public virtual bool EqualsBuff(BuffsContainer anotherObj)
    {
        // With a descriptor missing on either side, only the predicates are compared.
        if (Descriptor == null || anotherObj.Descriptor == null)
            return FullPredicate.Equals(anotherObj.FullPredicate);

        // Otherwise the other descriptor must also equal this one and, read as a
        // BuildingDescriptor, have type MainBuilding.
        return FullPredicate.Equals(anotherObj.FullPredicate) && 
            Descriptor.Equals(anotherObj.Descriptor) &&  
                (anotherObj.Descriptor as BuildingDescriptor).descriptorType == EntityType.MainBuilding;
    }

    #region UTILITIES

    public static string ApplyOrderToString(BuffApplyOrder inOrder)
    {
        switch (inOrder)
        {
            case BuffApplyOrder.First:
                return "FIRST";
            case BuffApplyOrder.Second:
                return "SECOND";
            case BuffApplyOrder.Third:
                return "THIRD";
        }

        // Values outside the three cases map to "FIRST".
        return "FIRST";
    }

    public static BuffApplyOrder StringToApplyOrder(string inString)
    {
        switch (inString)
        {
            case "FIRST":
                return BuffApplyOrder.First;
            case "SECOND":
                return BuffApplyOrder.Second;
            case "THIRD":
                return BuffApplyOrder.Third;
        }

        return BuffApplyOrder.First;
    }

    #endregion

    

    public string GetLocalizedBuffTitle()
    {
        return GetLocalizedBuffTitle(FullPredicate);
    }

    public string GetLocalizedValue()
    {
        return GetLocalizedValue(Addition != 0, Addition, Multiplier != 0, Multiplier);
    }

    public string GetLocalizedBuffView()
    {
        return GetLocalizedBuffView(FullPredicate, Addition != 0, Addition, Multiplier != 0, Multiplier);
    }

    public static string GetLocalizedBuffTitle(string name)
    {
        return AstroLordsLocalization.getFormat("predicate_{0}_title", name);
    }

    /// <summary>
    /// An addition strictly between -1 and 1 is shown as a percent: 0.15 gives "+15%", while 3.5
    /// gives "+3.5". The multiplier is always a percent, and the two parts join with no separator,
    /// as in "+5+10%".
    /// </summary>
    public static string GetLocalizedValue(bool additionExists, float addition, bool multiplierExists, float multiplier)
    {
        var value = string.Empty;
        if (additionExists)
        {
            if (addition < 1f && addition > -1f)
            {
                value += (addition * 100f).ToString("+0;-0;+0") + "%";
            }
            else
            {
                value += addition.ToString("+0.##;-0.##;+0.##");
            }
        }
        if (multiplierExists)
        {             
            value += (multiplier * 100f).ToString("+0;-0;+0") + "%";
        }

        return value;
    }

    public static string GetLocalizedBuffView(string name, bool additionExists, float addition, bool multiplierExists, float multiplier)
    {
        var title = GetLocalizedBuffTitle(name);
        var value = GetLocalizedValue(additionExists, addition, multiplierExists, multiplier);
        
        // Title and value sit in bracketed hex color tags closed by [-], and the line ends with a
        // newline.
        return string.Format(
            "[FFFFFF]{0}[-]  [00B4FF]{1}[-]\n", title, value);
    }
}

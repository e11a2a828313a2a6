/*
 * Holds exchange factors between pairs of entity types. GetFactor sends the configured factor
 * through a temporary BuffableFloat for the current player, so player bonuses change the rate.
 * GetRate then turns the factor into a pair of whole numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigCurrencyExchange : BaseDataConfigInfo
{
    public static ConfigCurrencyExchange Instance { get; private set; }

    private struct ExchangeSetting
    {
        public EntityType fromType;
        public EntityType toType;
        public float factor;
    }

    private List<ExchangeSetting> exchangeSettings;

    public ConfigCurrencyExchange(CommandData data)
    {
        Instance = this;
        exchangeSettings = new List<ExchangeSetting>();

        System.Collections.ArrayList exchangeArray = data.GetArray("currencyExchange");

        foreach (CommandData exchange in exchangeArray)
        {
            var setting = new ExchangeSetting();
            setting.fromType = Entity.NameToEntityType(exchange.GetString("from"));
            setting.toType = Entity.NameToEntityType(exchange.GetString("to"));
            setting.factor = exchange.GetFloat("factor");

            exchangeSettings.Add(setting);
        }
    }

    public float GetFactor(EntityType fromType, EntityType toType)
    {
        foreach (var setting in exchangeSettings)
        {
            // The first matching pair wins. Direction matters, so A to B and B to A are separate
            // entries.
            if (setting.fromType == fromType && setting.toType == toType)
            {
                var buffedValue = new AstroLords.Buffs.BuffableFloat(setting.factor, "USER/CURRENCY_EXCHANGE_FACTOR",
                    AstroLords.Player.PlayerModel.CurrPlayer.Id, new AstroLords.Buffs.PredicatesCollection());
                float val = buffedValue.Value;
                // The temporary buffable is destroyed right after its value is read, before
                // returning.
                buffedValue.Destroy();
                return val;
            }
        }

        // -1 signals that no setting exists for this pair.
        return -1f;
    }

    public void GetRate(EntityType fromType, EntityType toType, out int fromRate, out int toRate)
    {
        float factor = GetFactor(fromType, toType);

        // Example: factor 2.5 gives a GCD of 0.5, so the rate is 2 to 5. A factor of 1.5 gives 0.5
        // and a rate of 2 to 3.
        float gcd = GCD(1f, factor);

        fromRate = Mathf.RoundToInt(1f / gcd);
        toRate = Mathf.RoundToInt(factor / gcd);
    }

    /// <summary>
    /// Euclid's algorithm on floats. The loop stops when the remainder is within 0.001 of zero,
    /// because float remainders rarely reach exactly zero. Tracing GCD(1, 2.5): (2.5, 1), then (1,
    /// 0.5), then (0.5, 0), which returns 0.5.
    /// </summary>
    public static float GCD(float a, float b)
    {
        while (Mathf.Abs(b) > 0.001f)
        {
            float temp = b;
            b = a % b;
            a = temp;
        }

        return a;
    }
}

/*
 * Builds localized names and descriptions for account buff items, with the buff's target type
 * choosing the path. A guildian target translates the guildian's name and a short effect token. A
 * zone target looks up the zone's title in WorldModel and translates a longer effect token. Both
 * paths fill the same four format slots of the translation template. Until a WorldModel is
 * registered, the item's own Name or Description is returned untranslated.
 */
using DIFramework;
using Inventory.Buffs;
using Inventory.Guildians;
using Inventory.Localization;
using Localization;
using System;
using UnityEngine;
using World;

namespace Inventory.AccountBuffs
{
    public class AccountBuffLocalizationStrat : ItemLocalizationStrat
    {
        const string ZONE_ACCOUNT_BUFF_NAME_TOKEN = "items.accountbuffitemmodel.bufftargettype.zone.name"; //{0} is replaced with zone Name. {1} buff effect (Health)
        const string ZONE_ACCOUNT_BUFF_DESC_TOKEN = "items.accountbuffitemmodel.bufftargettype.zone.description";
        const string GUILDIAN_ACCOUNT_BUFF_NAME_TOKEN = "items.accountbuffitemmodel.bufftargettype.guildian.name";
        const string GUILDIAN_ACCOUNT_BUFF_DESC_TOKEN = "items.accountbuffitemmodel.bufftargettype.guildian.description";

        LocalizationController localizationController;
        WorldModel worldModel;

        /// <summary>
        /// Filled lazily on the first read of Type.
        /// </summary>
        Type type;
        public override Type Type
        {
            get
            {
                if(type == null)
                {
                    type = typeof(AccountBuffItemModel);
                }

                return type;
            }
        }

        public AccountBuffLocalizationStrat()
        {
            localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        public override string GetLocalizedName(ItemModel itemModel)
        {
            return getTranslation(itemModel, true);
        }

        public override string GetLocalizedDescription(ItemModel itemModel)
        {
            return getTranslation(itemModel, false);
        }

        string getTranslation(ItemModel itemModel, bool isName)
        {
            if(worldModel == null)
            {
                // worldModel stays null on this path, so later calls retry the lookup until the
                // instance is registered.
                if(!AppContext.Container.HasRegisteredInstance<WorldModel>())
                {
                    return isName ? itemModel.Name : itemModel.Description;
                }

                worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            }

            // itemModel must be an AccountBuffItemModel with a BuffModel; otherwise the as-cast or
            // the BuffModel access fails with a null reference.
            AccountBuffItemModel accountBuffItemModel = itemModel as AccountBuffItemModel;
            BuffModel buffModel = accountBuffItemModel.BuffModel;
            BuffTargetType buffTargetType = buffModel.BuffTargetType;
            object[] formatParms = null;
            string token = null;
            switch(buffTargetType)
            {
                case BuffTargetType.GuildianType:
                    token = getTokenAndFormatParamsForGuildian(buffModel, isName, out formatParms);
                    break;
                case BuffTargetType.Zone:
                    token = getTokenAndFormatParamsForZone(buffModel, isName, out formatParms);
                    break;
                default:
                    // Any other target type, including BuffTargetType.Default, gets the literal
                    // "loc error" instead of a translation.
                    Debug.LogWarning("Unhandled BuffTargetType localization");
                    return "loc error";
            }

            // Slots {2} and {3} receive the application symbol, such as "+" or "x", and the
            // level-adjusted BuffAmount.
            return string.Format(localizationController.GetTranslationForToken(token), formatParms);
        }

        string getTokenAndFormatParamsForZone(BuffModel buffModel, bool isName, out object[] formatParams)
        {
            // The zone ID is "zone" followed by the sub-type's raw value, so RawVal "3" looks up
            // "zone3"; the title is used as stored, with no translation step.
            string zoneTitle = worldModel.GetZoneModelByID("zone" + buffModel.BuffTargetSubType.RawVal).zoneTitle;
            string statEffectToken = BuffConstants.GetTokenForBuffEffectType(buffModel.BuffEffectType);
            string statEffect = localizationController.GetTranslationForToken(statEffectToken);

            // The symbol lookup throws KeyNotFoundException for an application type missing from
            // BUFF_APPLICATION_TYPE_TO_SYMBOL.
            formatParams = new object[] { zoneTitle, statEffect, BuffConstants.BUFF_APPLICATION_TYPE_TO_SYMBOL[buffModel.BuffApplicationType], buffModel.BuffAmount };
            return isName ? ZONE_ACCOUNT_BUFF_NAME_TOKEN : ZONE_ACCOUNT_BUFF_DESC_TOKEN;
        }

        string getTokenAndFormatParamsForGuildian(BuffModel buffModel, bool isName, out object[] formatParams)
        {
            // Here the raw value must be an integer string: "2" becomes (GuildianType)2, and a
            // non-numeric value throws FormatException.
            GuildianType guildianType = (GuildianType)(int.Parse(buffModel.BuffTargetSubType.RawVal));
            string nameToken = GuildianItemConstants.GetGuidianNameTokenFromType(guildianType);
            string guildianName = localizationController.GetTranslationForToken(nameToken);
            // Uses the short effect token, unlike the zone path, which uses the full one.
            string buffEffectToken = BuffConstants.GetShortTokenForBuffEffectType(buffModel.BuffEffectType);
            string buffEffect = localizationController.GetTranslationForToken(buffEffectToken);

            formatParams = new object[] { guildianName, buffEffect, BuffConstants.BUFF_APPLICATION_TYPE_TO_SYMBOL[buffModel.BuffApplicationType], buffModel.BuffAmount };
            return isName ? GUILDIAN_ACCOUNT_BUFF_NAME_TOKEN : GUILDIAN_ACCOUNT_BUFF_DESC_TOKEN;
        }
    }
}

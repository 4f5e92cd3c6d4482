/*
 * Produces the display name and description for buff cards by choosing a translation template from
 * the buff's target type and filling it with localized pieces. Each per-target helper returns the
 * name or description token plus four format arguments: the target (node number, quest type name
 * or guildian name), the localized effect text, the application-type symbol and the formatted
 * amount. getTranslation then translates the token and passes those arguments to string.Format, so
 * templates can use placeholders {0} to {3}. The LocalizationController is taken from the DI
 * container once, at construction.
 */
using Inventory.Buffs;
using Inventory.Guildians;
using Inventory.Localization;
using Localization;
using System;
using UnityEngine;
using Utils;
using World.Zones.Quests;

namespace Inventory.BuffCards
{
    public class BuffCardLocalizationStrat : ItemLocalizationStrat
    {
        private const string NODE_BUFF_CARD_NAME_TOKEN = "items.buffcarditemModel.bufftargettype.node.name";
        private const string NODE_BUFF_CARD_DESC_TOKEN = "items.buffcarditemModel.bufftargettype.node.description";

        private const string QUESTTYPE_BUFF_CARD_NAME_TOKEN = "items.buffcarditemModel.bufftargettype.questtype.name";
        private const string QUESTTYPE_BUFF_CARD_DESC_TOKEN = "items.buffcarditemModel.bufftargettype.questtype.description";

        private const string GUILDIAN_BUFF_CARD_NAME_TOKEN = "items.buffcarditemModel.bufftargettype.guildian.name";
        private const string GUILDIAN_BUFF_CARD_DESC_TOKEN = "items.buffcarditemModel.bufftargettype.guildian.description";

        private LocalizationController localizationController;
        /// <summary>
        /// Cached result of the Type property, created on first read.
        /// </summary>
        private Type type;
        public BuffCardLocalizationStrat()
        {
            localizationController = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        /// <summary>
        /// Tells callers which item model class this strategy localizes; the value is created
        /// lazily and then reused.
        /// </summary>
        public override Type Type
        {
            get
            {
                if (type == null)
                {
                    type = typeof(BuffCardItemModel);
                }
                return type;
            }
        }

        public override string GetLocalizedName(ItemModel itemModel)
        {
            return getTranslation(itemModel, true);
        }

        public override string GetLocalizedDescription(ItemModel itemModel)
        {
            return getTranslation(itemModel, false);
        }

        /// <summary>
        /// isName picks the name token over the description token. A target type without a branch
        /// logs a warning and returns the literal fallback text instead of a translation.
        /// </summary>
        private string getTranslation(ItemModel itemModel, bool isName)
        {
            BuffCardItemModel bCardModel = itemModel as BuffCardItemModel;
            BuffModel buffModel = bCardModel.BuffModel;

            BuffTargetType buffTargetType = buffModel.BuffTargetType;

            object[] formatParams = null;

            string token = null;
            switch (buffTargetType)
            {
                case BuffTargetType.GuildianType:
                    token = getTokenAndFormatParamsForGuildian(buffModel, isName, out formatParams);
                    break;
                case BuffTargetType.Node:
                    token = getTokenAndFormatParamsForNode(buffModel, isName, out formatParams);
                    break;
                // Quest-type buffs are described through the quest type they target.
                case BuffTargetType.QuestType:
                    token = getTokenAndFormatParamsForQuestType(buffModel, isName, out formatParams);
                    break;
                default:
                    Debug.LogWarning("Unhandled BuffTargetType localization");
                    return "loc error";
            }

            // The translated template is the format string, so the placeholders in each
            // translation are filled from formatParams.
            return string.Format(localizationController.GetTranslationForToken(token), formatParams);
        }

        /// <summary>
        /// The subtype's raw value is a zero-based node index shown one-based, e.g. "0" becomes 1;
        /// a non-numeric raw value makes int.Parse throw.
        /// </summary>
        private string getTokenAndFormatParamsForNode(BuffModel buffModel, bool isName, out object[] formatParams)
        {
            string skillVersionToken = BuffConstants.GetTokenForBuffEffectType(buffModel.BuffEffectType);
            string skillVersion = localizationController.GetTranslationForToken(skillVersionToken);

            formatParams = new object[]
            {
                int.Parse(buffModel.BuffTargetSubType.RawVal) + 1,
                skillVersion,
                BuffConstants.BUFF_APPLICATION_TYPE_TO_SYMBOL[buffModel.BuffApplicationType],
                getBuffAmountString(buffModel)
            };

            return !isName ? NODE_BUFF_CARD_DESC_TOKEN : NODE_BUFF_CARD_NAME_TOKEN;
        }

        /// <summary>
        /// The subtype's raw value is parsed as an int and cast to QuestType, whose own token gives
        /// the localized quest type name.
        /// </summary>
        private string getTokenAndFormatParamsForQuestType(BuffModel buffModel, bool isName, out object[] formatParams)
        {
            string bonusVersionToken = BuffConstants.GetTokenForBuffEffectType(buffModel.BuffEffectType);
            string localizedBonusVersion = localizationController.GetTranslationForToken(bonusVersionToken);

            QuestType questType = (QuestType)int.Parse(buffModel.BuffTargetSubType.RawVal);
            string questTypeToken = QuestConstants.GetTokenForQuestType(questType);
            string questTypeShort = localizationController.GetTranslationForToken(questTypeToken);

            formatParams = new object[]
            {
                questTypeShort,
                localizedBonusVersion,
                BuffConstants.BUFF_APPLICATION_TYPE_TO_SYMBOL[buffModel.BuffApplicationType],
                getBuffAmountString(buffModel)
            };

            return !isName ? QUESTTYPE_BUFF_CARD_DESC_TOKEN : QUESTTYPE_BUFF_CARD_NAME_TOKEN;
        }

        /// <summary>
        /// Unlike the node and quest type builders, this one uses the short effect token. The
        /// subtype's raw value is cast to GuildianType to look up the guildian's localized name.
        /// </summary>
        private string getTokenAndFormatParamsForGuildian(BuffModel buffModel, bool isName, out object[] formatParams)
        {
            GuildianType guildianType = (GuildianType)int.Parse(buffModel.BuffTargetSubType.RawVal);

            string guildianNameToken = GuildianItemConstants.GetGuidianNameTokenFromType(guildianType);
            string localizedGuildianName = localizationController.GetTranslationForToken(guildianNameToken);

            string buffEffectShortToken = BuffConstants.GetShortTokenForBuffEffectType(buffModel.BuffEffectType);
            string localizedBuffEffectTypeShortened = localizationController.GetTranslationForToken(buffEffectShortToken);

            formatParams = new object[]
            {
                localizedGuildianName,
                localizedBuffEffectTypeShortened,
                BuffConstants.BUFF_APPLICATION_TYPE_TO_SYMBOL[buffModel.BuffApplicationType],
                getBuffAmountString(buffModel)
            };

            return !isName ? GUILDIAN_BUFF_CARD_DESC_TOKEN : GUILDIAN_BUFF_CARD_NAME_TOKEN;
        }

        /// <summary>
        /// Additive amounts go through NumberUtils.GetSuffixedStringFromNumber. Other application
        /// types show one decimal only when the fractional part is at least 0.1, e.g. 2.5 shows
        /// "2.5" while 3.05 shows "3".
        /// </summary>
        private string getBuffAmountString(BuffModel buffModel)
        {
            if (buffModel.BuffApplicationType == Buffs.BuffApplicationType.Additive)
            {
                return NumberUtils.GetSuffixedStringFromNumber(buffModel.BuffAmount, 2);
            }
            else
            {
                bool wantsDecimal = ((buffModel.BuffAmount - (int)buffModel.BuffAmount) * 10) >= 1d;

                string s = wantsDecimal ? buffModel.BuffAmount.ToString("0.0") : buffModel.BuffAmount.ToString("0");

                return s;
            }
        }
    }
}

/*
 * Describes the questions an e-product asks, one EProductQuestion per question, with its input
 * settings in QuestionInputInfo. QuestionInputInfo has one slot per input kind: a list of text
 * fields, a single select, a multi-select or a date. Both select kinds draw their choices from
 * SelectQuestionOption entries, and an option can also accept free-form text. Questions can be
 * tied to particular variants and add-ons by id.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public class EProductQuestion
    {
        public int QuestionGroupId { get; set; }
        public int QuestionId { get; set; }
        public EProductQuestionType Type { get; set; }
        public string Label { get; set; }
        public int DisplayOrder { get; set; }
        public QuestionInputInfo QuestionInputInfo { get; set; }
        /// <summary>
        /// Both related-id lists start empty rather than null, so they can be read or added to
        /// without a null check.
        /// </summary>
        public List<int> RelatedVariantIds { get; set; } = new List<int>();
        public List<int> RelatedAddonIds { get; set; } = new List<int>();
    }

    public class  QuestionInputInfo
    {
        /// <summary>
        /// A list, so one question can hold several text fields, each with its own answer id,
        /// character limit, required flag and order.
        /// </summary>
        public List<TextQuestionInfo> TextQuestionInfos { get; set; }
        public SelectQuestionInfo SelectQuestionInfo { get; set; }
        public MultiSelectQuestionInfo MultiSelectQuestionInfo { get; set; }
        public DateQuestionInfo DateQuestionInfo { get; set; }
        
    }

    public class TextQuestionInfo
    {
        public int AnswerId { get; set; }
        public string QuestionText { get; set; }
        public string DefaultValue { get; set; }
        public int? MaxCharacters { get; set; }
        public bool Required { get; set; }
        public int DisplayOrder { get; set; }
    }
    
    public class SelectQuestionInfo
    {
        public int? DefaultSelectedAnswerId { get; set; }
        public bool Required { get; set; }
        public List<SelectQuestionOption> Options { get; set; }
    }
    
    public class MultiSelectQuestionInfo
    {
        /// <summary>
        /// Starts as an empty array, so nothing is preselected unless set; Options has no
        /// initializer and stays null until assigned.
        /// </summary>
        public int[] DefaultSelectedAnswerIds { get; set; } = Array.Empty<int>();
        public bool Required { get; set; }
        public List<SelectQuestionOption> Options { get; set; }
    }
    
    public class DateQuestionInfo
    {
        public bool Required { get; set; }
        public DateTime? DefaultValue { get; set; }
    }
    
    public class SelectQuestionOption
    {
        public int AnswerId { get; set; }
        public string DisplayText { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// With AllowFreeForm set, the option also takes typed text, and the mandatory flag, length
        /// limit and default value below apply to that text.
        /// </summary>
        public bool AllowFreeForm { get; set; }
        public bool FreeFormIsMandatory { get; set; }
        public int? FreeFormMaxCharacters { get; set; }
        public string FreeFormDefaultValue { get; set; }
    }
}
#pragma warning restore 1591

/*
 * Defines the enumerations shared across DorraLix for step control, element lookup, table reading,
 * waiting, navigation conditions, return codes, internet zones and logging. Most members carry
 * explicit numbers, so adding a member never shifts the others. Casting an integer that has no
 * member, such as 72 to ActionType, gives an unnamed value rather than an error.
 */
namespace DorraLix
{
    public enum StartMode
    {
        SingleStep = 0,
        BatchSteps = 1,
        Complete = 2
    }

    public enum CustomLogActionType
    {
        /// <summary>
        /// An enum field that is never assigned defaults to 0, which is BeenHere, not NULL; the
        /// same holds for ElementAssociation, where 0 is InCurrentFrame.
        /// </summary>
        NULL = -1,
        BeenHere = 0,
        FullState = 1
    }

    public enum ElementAssociation
    {
        NULL = -1,
        InCurrentFrame = 0,
        AutoFrame = 1,
        InAnyFrame = 2,
        PrevStepElemDirect = 3,
        PrevStepElemAny = 4
    }

    /// <summary>
    /// Flags lets members combine by bit, for example Line | Append gives 5, and None (0) means no
    /// bits set.
    /// </summary>
    [System.Flags]
    public enum ReadWriteMode
    {
        None = 0,
        Line = 1,
        All = 2,
        Append = 4,
        Replace = 8
    }

    /// <summary>
    /// Negative values are failure kinds, 0 is Cancelled and 1 is Success. The web-service
    /// ReturnCode of the same name numbers its members implicitly as Failure 0, Cancelled 1 and
    /// Success 2, so an integer cast between the two would turn Failure into Cancelled.
    /// </summary>
    public enum ReturnCode
    {
        KeyNotFound = -13,
        SectionNotFound = -12,
        FileNotFound = -11,
        CannotFindStartDate = -8,
        CannotSetCreditCard = -7,
        CannotFindCreditCard = -6,
        ErrorGettingPages = -5,
        NavigationException = -4,
        CannotSetAccount = -3,
        CannotFindAccount = -2,
        Failure = -1,
        Cancelled = 0,
        Success = 1,
    }

    /// <summary>
    /// Members named for ignoring rows have negative values and members named for getting rows are
    /// zero or positive, so the sign alone separates the two groups.
    /// </summary>
    public enum RowSelectParameterActionType
    {
        IgnorePrecedingAndSpecified = -4,
        IgnoreFollowingByRegEx = -3,
        IgnoreByRegEx = -2,
        Ignore = -1,
        GetBalanceOnly = 0,
        GetByType = 1,
        GetByRegEx = 2,
        GetTransOnlyByType = 3,
        GetTransOnlyRegEx = 4,
    }

    /// <summary>
    /// Values jump from 71 to 74 and then to 997, 1000, 1500 and 2000, leaving blocks that the
    /// table-reading, sorting and details members sit in.
    /// </summary>
    public enum ActionType
    {
        None = 0,
        InvokeScript = 1,
        InvokeEventsOnElementById = 2,
        InvokeEventsOnElementByIdIframe = 3,
        GetParentElement = 4,
        SetFromDateByIdIframe = 5,
        ValidateDateAssignment = 6,
        ValidateAndReAssignDateByContainer = 7,

        ValidateAndReAssignDate = 8,
        GetElementByAttributes = 9,
        InvokeEventsOnElementByContainer = 10,
        InvokeEventsOnCheckBoxIfCheckedIframe = 11,
        InvokeEventsOnElementByAttributes = 12,
        SubmitForm = 13,
        InvokeEventsOnElementByAttributesIframe = 14,
        InvokeScriptWithDynamicParameters = 15,
        SelectOptionByIdAndSetValue = 16,
        SelectOptionByIdAndSetValueIframe = 17,
        ValidateSelectOptionById = 18,
        SelectAccountById = 19,
        SelectAccountByIdIframe = 20,
        AdvanceAccordingToElementByAttributes = 21,
        AdvanceAccordingToElementByIdIframe = 22,
        WaitForElementToDisappear = 23,
        WaitMilliseconds = 24,
        WaitByFactor = 25,
        WaitCycles = 26,
        WaitForElementToAppear = 27,
        WaitForElementToReappear = 28,
        AdvanceAccordingToElementByAttributesIframe = 29,
        GetParentElementCurrentFrame = 30,
        InvokeEventsOnParentOfElementByElementId = 31,
        CheckAccountBoxByContainerInnerText = 32,
        SelectComboBoxOptionByContainerInnerText = 33,
        GetParentElementByContainer = 34,
        SetToDateByIdIframe = 35,
        InvokeEventsOnElementByContainerAndCCId = 36,
        WaitForParentElementToPopulate = 37,
        HideButtonWhenSingleAccountById = 38,
        HideButtonWhenSingleAccountByAttributes = 39,
        SelectOptionByAttributesAndSetValue = 40,
        SelectCCByAttributes = 41,
        SetElementAttributesByIfAccountIframe = 42,
        SetElementInnerTextByAccountIframe = 43,
        SetElementValueByStartDate = 44,
        SetElementValueByEndDate = 45,
        GetElementByParentAndIndex = 46,
        AdvanceAccordingToElementByIdContainingDate = 47,
        AdvanceAccordingToElementByAttributesContainingDatePart = 48,
        WaitForBrowserRefresh = 49,
        WaitForPageURL = 50,
        WaitForElementToDisappearCurrentFrame = 51,
        WaitForElementToAppearCurrentFrame = 52,
        WaitForElementToReappearCurrentFrame = 53,
        WaitForContentsToChange = 54,
        SetFromDateByAttributes = 55,
        SetToDateByAttributes = 56,
        ValidateDateAssignmentByAttributes = 57,
        SetElementAttributesByAttributes = 58,
        ValidateElementAttributesByAttributes = 59,
        InvokeEventsOnElementByDynamicId = 60,
        InvokeEventsOnElementByAttributesAndAccount = 61,
        AdvanceAccordingToElementById = 62,
        NavigateRelativeOrAbsoluteURL = 63,
        SendKeys = 64,
        SelectAccountByIdIndexAndInnerTextIframe = 65,
        GetElementByParentAndAttributes = 66,
        AdvanceAccordingToIEVersion = 67,
        SetFromDateById = 68,
        SetToDateById = 69,
        SetElementValueByStartDateList = 70,
        SelectElementByDate = 71,
        InvokeEventsOnElementByContainerAndDate = 74,
        GetTransElementsReadingDefinitions = 997,
        GetTransTableReadingDefinitions = 998,
        GetTransTableReadingDefinitionsIframe = 999,
        ReadTableOnce = 1000,
        ReadTableRepeatedly = 1001,
        SortTransactions = 1500,
        RecalculateBalance = 1501,
        Details_GetTextByContainerCell = 2000,
    }

    /// <summary>
    /// Abort is 0, so an unassigned field of this type means Abort.
    /// </summary>
    public enum EmptyCellActionType
    {
        Abort = 0,
        Skip = 1,
        SkipWithAmendPrevByDesc = 2,
    }

    public enum RowActionType
    {
        None = -1,
        GetBalanceOnly = 0,
        GetTransOnly = 1,
        GetTransAndBalance = 2
    }

    public enum AlternateCellsOperator
    {
        Replace = 0,
        ReplaceEmptyOnly = 1,
        CustomJoinExclusive = 2,
        CustomJoin = 3
    }

    public enum StringReverseOptions
    {
        None = 0,
        IgnoreLatinNumeralsPunctuation = 1
    }

    /// <summary>
    /// Each member equals its same-named ActionType member minus 23, for example WaitMilliseconds
    /// is 1 here and 24 there, and WaitForContentsToChange is 31 here and 54 there.
    /// </summary>
    public enum LoadMsgAlgorithm
    {
        WaitForElementToDisappear = 0,
        WaitMilliseconds = 1,
        WaitByFactor = 2,
        WaitCycles = 3,
        WaitForElementToAppear = 4,
        WaitForElementToReappear = 5,
        WaitForParentElementToPopulate = 14,
        WaitForBrowserRefresh = 26,
        WaitForPageURL = 27,
        WaitForElementToDisappearCurrentFrame = 28,
        WaitForElementToAppearCurrentFrame = 29,
        WaitForElementToReappearCurrentFrame = 30,
        WaitForContentsToChange = 31
    }

    /// <summary>
    /// This is not marked Flags, and bit values collide with plain members: ElementExists |
    /// EnableChooseAccountParameterIsNo is 1 | 8 = 9, which is SaveAsParameterIsNo.
    /// </summary>
    public enum ConditionForNextAction
    {
        NULL = -1,
        ElementNotExists = 0,
        ElementExists = 1,
        ElementHidden = 2,
        ElementVisible = 4,
        EnableChooseAccountParameterIsNo = 8,
        SaveAsParameterIsNo = 9,
        PrintParameterIsNo = 10,
        ElementNotChecked = 16,
        ElementChecked = 32,
        ScriptReturnValue = 64,
        ElementNotEnabled = 128,
        ElementEnabled = 256,
        ElementContainsFromDate = 401,
        ElementNotContainsFromDate = 402,
        ElementContainsToDate = 411,
        ElementNotContainsToDate = 412,
        NoAssignmentNeededForToDate = 413,
        TransactionsSortedAsc = 414,
        TransactionsNotSortedAsc = 415
    }

    public enum HoldingNavigationCommand
    {
        NavigateFreely = 0,
        HoldOnNextStep = 1,
        Hold = 2,
    }

    /// <summary>
    /// Create is 0 and Delete is 1, matching the dwFlags values that
    /// IInternetSecurityManager.SetZoneMapping takes for adding or removing a mapping.
    /// </summary>
    public enum InternetZoneMappingAction
    {
        Create = 0,
        Delete = 1
    }

    /// <summary>
    /// Numbered like the Windows URL zones, so a uint from MapUrlToZone can be cast straight to
    /// this type.
    /// </summary>
    public enum InternetZone
    {
        ZoneLocalMachine = 0,
        ZoneIntranet = 1,
        ZoneTrusted = 2,
        ZoneInternet = 3,
        ZoneUntrusted = 4
    }

    /// <summary>
    /// The underlying type is uint because 0x80070005 and 0x80004005 exceed int. The PreserveSig
    /// methods return int, so comparing needs an unchecked cast: E_FAIL as int is -2147467259 and
    /// E_ACCESSDENIED is -2147024891.
    /// </summary>
    internal enum HResult : uint
    {
        S_OK = 0x00000000,
        E_ACCESSDENIED = 0x80070005,
        E_FAIL = 0x80004005
    }

    /// <summary>
    /// Uses the same -1, 0 and 1 numbering as ReturnCode for Failure, Cancelled and Success, and
    /// adds FlagFound at 2.
    /// </summary>
    public enum CheckRowReturnCode
    {
        Failure = -1,
        Cancelled = 0,

        Success = 1,
        FlagFound = 2,
    }

    /// <summary>
    /// Trace sits below every threshold the Logger accepts, so it reaches tempLog.txt only.
    /// </summary>
    public enum LoggingEventLevel
    {
        Trace = -1,
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        /// <summary>
        /// ConfidentialError and both Override levels have higher values than Error, so any numeric
        /// comparison against Error treats them as more severe, whatever their names say.
        /// </summary>
        ConfidentialError = 6,
        OverrideAsInformation = 9,
        OverrideAsWarning = 10
    }
}

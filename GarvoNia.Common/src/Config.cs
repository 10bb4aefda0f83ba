/*
 * Declares shared types for the common library: two event delegates that each take a single
 * argument object, a two-state connection enumeration, and the Prop enumeration of named property
 * identifiers. None of these declarations holds state or runs code.
 */
using System.Xml.Serialization;

namespace GarvoNia.Common
{
    /// <summary>
    /// Handlers receive only the argument object, with no sender parameter, so any source
    /// information must be carried inside the arguments.
    /// </summary>
    public delegate void LANMEREX_PropertyChangedEventHandler(LANMEREX_PropChangedEventArgs e);

    public delegate void ConnectionChangedEventHandler(ConnectionChangedEventArgs e);

    public enum ConnectionState
    {
        /// <summary>
        /// Connected is the first member, value 0, so an uninitialized ConnectionState field reads
        /// as Connected rather than Disconnected.
        /// </summary>
        Connected,
        Disconnected,
    } // ConnectionState

    public enum Prop
    {
        /// <summary>
        /// Members take implicit sequential values (Any is 0, SerialNumber 1, MessageStore 2), so
        /// inserting one shifts every later number; add new identifiers at the end if numeric
        /// values are stored or exchanged.
        /// </summary>
        Any,
        SerialNumber,
        MessageStore,
        AdminPassword,
        ScreenLockPassword,
        AutoshutoffTimeout,
        BacklightTimeout,
        LoggingInterval,
        Model,
        CalDate,
        CalDueDate,
        UserSpan,
        UserOffset,
        CalCertNumber,
        ZeroLimit,
        WaterReference,
        DefaultUnit,
        EnabledUnits,
        UserUnit1Slope,
        UserUnit1Offset,
        UserUnit1Resolution,
        UserUnit1Absolute,
        UserUnit1Name,
        RRef,
        RTDLeadType,
        RTDIcePoint,
        RTDCoeffA,
        RTDCoeffB,
        RTDCoeffC,
        mAEquationNumber,
        mACoeffA,
        mACoeffB,
        mACoeffC,
        mACoeffD,
        mACoeffE,
        mACoeffF,
        mACoeffG,
        mACoeffH,
        mACoeffI,
        mACoeffJ,
        voltEquationNumber,
        voltCoeffA,
        voltCoeffB,
        voltCoeffC, 
        voltCoeffD,
        voltCoeffE,
        voltCoeffF,
        voltCoeffG,
        voltCoeffH,
        voltCoeffI,
        voltCoeffJ,
        switchEquationNumber,
        switchCoeffA,
        switchCoeffB,
        switchCoeffC,
        switchCoeffD,
        switchCoeffE,
        switchCoeffF,
        switchCoeffG,
        switchCoeffH,
        switchCoeffI,
        switchCoeffJ,
        Firmware,
        mAUserspan,
        mAOffset,
        VDCUserspan,
        VDCOffset,
        SwitchUserspan,
        SwitchOffset,
        ModuleEnabled,
        ScreenOrder,
        ScreensEnabled,
        RunTagsEnabled,
        RunTagListEnabled,
        RunTagList,
        ShowCustomStartupScreen,
        ShowScreenNumber,
    } // Prop


} // GarvoNia.Common

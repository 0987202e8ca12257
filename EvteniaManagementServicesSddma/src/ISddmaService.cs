namespace Evtenia.Management.Services.Sddma{
    /// <summary>
    /// Values are 32-bit message codes; unchecked is needed because codes with the top bit set
    /// exceed int.MaxValue and only fit when reinterpreted as negative ints.
    /// </summary>
    internal enum LicenseChangedMessage : int {
        // MessageId: LicenseDescriptionHasChanged
        //
        // MessageText:
        //
        // License description, company name, or Evtenia ID changes.
        //
        LicenseDescriptionHasChanged = unchecked( ( int ) 0x80040426L ),
    }

    /// <summary>
    /// Rollover codes occupy consecutive values from 0x80040420 to 0x80040423; the %1 and %2
    /// placeholders in the message texts are filled by the caller.
    /// </summary>
    internal enum RolloverMessage : int {
        // MessageId: WillBeDoneAutomatically
        //
        // MessageText:
        //
        // Certificate rollover will be done automatically in %1 day(s) at %2.
        //
        WillBeDoneAutomatically = unchecked( ( int ) 0x80040420L ),

        // MessageId: HasBeenDoneAutomatically
        //
        // MessageText:
        //
        // Certificate rollover has been done automatically at %1.
        //
        HasBeenDoneAutomatically = unchecked( ( int ) 0x80040421L ),

        // MessageId: ShouldBeDoneManually
        //
        // MessageText:
        //
        // Certificate rollover should be done manually in %1 day(s).
        //
        ShouldBeDoneManually = unchecked( ( int ) 0x80040422L ),

        // MessageId: ShouldHaveBeenDoneManually
        //
        // MessageText:
        //
        // Certificate rollover should have been done manually.
        //
        ShouldHaveBeenDoneManually = unchecked( ( int ) 0x80040423L ),
    }
}

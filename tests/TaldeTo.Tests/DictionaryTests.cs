/*
 * Checks the field dictionaries that accept or refuse keys against an allowed list and a forbidden
 * list. ProcessTransactionDictionary reads its lists from FieldDefinitions.cfg and writes that
 * file when it is absent, while ValidatedDictionary can be given its list sources directly as
 * delegates. The tests pin which spelling a stored key takes, how errors are reported or thrown,
 * the round trip of the lists through the file, and the AsXML output. All tests share one file
 * path, so each depends on the constructor and Dispose removing the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>The checked field dictionaries; each test starts without FieldDefinitions.cfg and removes the one it made.</summary>
    public class DictionaryTests : IDisposable
    {
        public DictionaryTests()
        {
            // xUnit builds a new instance of the class for every test, so this delete runs before
            // each one.
            File.Delete(ValidatedDictionary.FieldList_FileName());
        }

        public void Dispose()
        {
            File.Delete(ValidatedDictionary.FieldList_FileName());
        }

        [Fact]
        public void ListedKeysAreAcceptedWithTheListsSpellingAndOthersRejectedWithErrors()
        {
            var fields = new ProcessTransactionDictionary();

            // The key is stored under the list's lowercase spelling, not as passed, as the Values
            // assertion below shows.
            Assert.True(fields.Add("ROOMNUMBER", "214"));
            // With true, Load carries on past bad keys: CheckInDate is stored, while "bogus" and
            // the empty key go to Errors, and the call answers false because some keys failed.
            Assert.True(fields.Load(new Dictionary<string, string> { { "CheckInDate", "12/01/2026" }, { "bogus", "1" }, { "", "2" } }, true) == false);
            Assert.Equal(new Dictionary<string, string> { { "roomnumber", "214" }, { "checkindate", "12/01/2026" } }, fields.Values);
            Assert.Equal(new[] { "Error During Add(bogus, 1) : Invalid Key", "Error During Add(, 2) : Invalid Key" }, fields.Errors);
            // The two-argument Add throws on an unknown key, with a message in the same form as
            // the Errors entries.
            Assert.Equal("Error During Add(nope, x) : Invalid Key", Assert.Throws<Exception>(() => fields.Add("nope", "x")).Message);
            // The lookup ignores both case and the surrounding spaces.
            Assert.Equal("214", fields.CaseInsensativeFind(" RoomNumber "));
        }

        [Fact]
        public void ForbiddenKeysAreRejectedEvenWhenUnlistedKeysAreAllowed()
        {
            // The first delegate supplies the allowed list, whose spelling stored keys take, the
            // second the forbidden list, and true lets keys outside the allowed list in, as Colour
            // shows.
            var fields = new ValidatedDictionary(() => new List<string> { "Amount", "Tip" }, () => new List<string> { "tip", "Password" }, true);

            Assert.True(fields.Add("amount", "1.00"));
            Assert.True(fields.Add("Colour", "red"));
            // Tip is on both lists: the forbidden list wins, matched without regard to case, and
            // this three-argument Add answers false instead of throwing.
            Assert.False(fields.Add("TIP", "2.00", true));
            Assert.False(fields.Add("password", "x", true));
            // The listed key takes the list's spelling ("Amount"), while the unlisted one keeps
            // the caller's ("Colour").
            Assert.Equal(new Dictionary<string, string> { { "Amount", "1.00" }, { "Colour", "red" } }, fields.Values);
        }

        [Fact]
        public void TheListsAreKeptInTheFileAndReadBackByASecondInstance()
        {
            // The first instance writes the file, since none exists at this point.
            new ProcessTransactionDictionary();
            Assert.True(File.Exists(ValidatedDictionary.FieldList_FileName()));

            var second = new ProcessTransactionDictionary();
            // The second instance reads the file the first one wrote, and that file accepts
            // roomnumber.
            Assert.True(second.Add("roomnumber", "214", true));

            // Save writes a list to the file, and RefreshRules reloads this instance's rules from
            // it; afterwards lanenumber is accepted and roomnumber is refused.
            second.Save(true, new List<string> { "LaneNumber" });
            second.Save(false, new List<string> { "roomnumber" });
            second.RefreshRules();
            Assert.True(second.Add("lanenumber", "3", true));
            Assert.False(second.Add("roomnumber", "214", true));
            // A fresh instance reads the saved lists as well and refuses voucherno.
            Assert.False(new ProcessTransactionDictionary().Add("voucherno", "9", true));
        }

        [Fact]
        public void AsXmlWritesEveryNonBlankValueButTheSkippedKeys()
        {
            // With no list sources and unlisted keys allowed, every key is accepted.
            var fields = new ValidatedDictionary(null, null, true);
            fields.Add("roomnumber", "2 14");
            // A value of only spaces counts as blank, and AsXML leaves it out.
            fields.Add("noshow", " ");
            fields.Add("voucherno", "A&B");

            // Values are form-encoded inside each element, so the space becomes + and & becomes
            // %26, and the elements follow the order in which the keys were added.
            Assert.Equal("<roomnumber>2+14</roomnumber><voucherno>A%26B</voucherno>", fields.AsXML());
            // Keys in the skip list are matched without regard to case, so "ROOMNUMBER" leaves out
            // roomnumber.
            Assert.Equal("<voucherno>A%26B</voucherno>", fields.AsXML(new List<string> { "ROOMNUMBER" }));
        }
    }
}

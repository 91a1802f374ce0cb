/*
 * Checks the field classes' validate messages directly, with no host: an empty string means valid,
 * and anything else is the error text that saving gathers into its dialog.
 */
using SoldeRa.Markup;
using Xunit;

namespace SoldeRa.Tests
{
    /// <summary>
    /// The validation rules that saving the settings rests on.
    /// </summary>
    public class FieldTests
    {
        [Fact]
        public void NumericFieldKeepsOnlyShortWholeNumbersWithinItsRange()
        {
            ConfigNumericField field = new ConfigNumericField("Command Port", "", 1, 65535, 5);

            // A value with a non-digit, or one longer than five characters as 123456 is, is stored
            // as 0, which then fails the range 1 to 65535.
            field.FieldData = "12a";
            Assert.Equal("0", field.FieldData);
            Assert.Equal("Field 'Command Port' must be between '1' and '65535'.", field.validate());

            field.FieldData = "123456";
            Assert.Equal("0", field.FieldData);

            // Five digits are kept, so 70000 is stored and refused only by the range check.
            field.FieldData = "70000";
            Assert.NotEqual("", field.validate());

            field.FieldData = "8080";
            Assert.Equal("", field.validate());
        }

        [Fact]
        public void IPFieldNeedsFourNumbersUpTo255()
        {
            ConfigIPField field = new ConfigIPField("IP Address");
            // Each of these breaks one rule: a part above 255, three or five parts, letters, an
            // empty part, or nothing at all.
            foreach (string address in new[] { "256.1.1.1", "1.2.3", "1.2.3.4.5", "a.b.c.d", "1..2.3", "" })
            {
                field.IPAddress = address;
                Assert.Equal("Field 'IP Address' is not a valid IP address.", field.validate());
            }

            field.IPAddress = "10.0.0.255";
            Assert.Equal("", field.validate());
        }

        [Fact]
        public void PasswordFieldIsRequiredLongEnoughAndPlain()
        {
            ConfigPasswordField field = new ConfigPasswordField("Password", "", 4, 63, true);

            field.FieldData = "";
            Assert.Equal("Field 'Password' is empty.", field.validate());
            field.FieldData = "abc";
            Assert.Equal("Field 'Password' require minimum '4' characters.", field.validate());
            // Long enough, so the space alone makes it fail.
            field.FieldData = "pass word";
            Assert.Contains("invalid char", field.validate());
            field.FieldData = "secret";
            Assert.Equal("", field.validate());
        }
    }
}

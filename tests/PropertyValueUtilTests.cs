using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SolriTor.PropertyView;
using Xunit;

namespace SolriTor.Tests
{
    public class PropertyValueUtilTests
    {
        /// <summary>
        /// Two properties attributed as DTabViewItemData.idx and DTextData.color are.
        /// </summary>
        public class SampleData
        {
            [Range(-50, 50, ErrorMessage = "The property \"Index(X-Axis)\" must be between -50 and 50.")]
            public int idx { get; set; }

            [RegularExpression("#[0x[0-9|a-f|A-F]{8}", ErrorMessage = "Font Color(RGBA) format error.")]
            public string color { get; set; } = "#ffffffff";
        }

        [Fact]
        public void TextThatFailsToConvertOrBreaksItsAttributeIsNotSet()
        {
            var data = new SampleData();
            var idx = TypeDescriptor.GetProperties(data)["idx"];
            var color = TypeDescriptor.GetProperties(data)["color"];

            Assert.ThrowsAny<Exception>(() => PropertyValueUtil.SetValueFromText(data, idx, "ten"));
            var range = Assert.Throws<ValidationException>(() => PropertyValueUtil.SetValueFromText(data, idx, "51"));
            Assert.Equal("The property \"Index(X-Axis)\" must be between -50 and 50.", range.Message);
            var format = Assert.Throws<ValidationException>(() => PropertyValueUtil.SetValueFromText(data, color, "red"));
            Assert.Equal("Font Color(RGBA) format error.", format.Message);
            Assert.Equal(0, data.idx);
            Assert.Equal("#ffffffff", data.color);

            PropertyValueUtil.SetValueFromText(data, idx, "-50");
            PropertyValueUtil.SetValueFromText(data, color, "#00ff00ff");
            Assert.Equal(-50, data.idx);
            Assert.Equal("#00ff00ff", data.color);
        }
    }
}

/*
 * Tests of CustomXmlSerializer: a round trip through a file, and a missing file.
 */
using System.IO;
using Xunit;

namespace TordeLio.CommonMiddleware.CommonUtility.Net.Tests {
    public class CustomXmlSerializerTests {
        #region Sample

        /// <summary>
        /// The "default" initializer lets the missing-file test tell a new instance apart from one
        /// that was read from a file.
        /// </summary>
        public class Sample {
            public string Name = "default";
            public int Count;
        }

        #endregion

        #region Tests

        [Fact]
        public void SerializeThenDeserializeGivesTheValuesBack() {
            // GetTempFileName creates an empty file, which Serialize then overwrites.
            string filePath = Path.GetTempFileName();
            CustomXmlSerializer.Serialize(new Sample { Name = "pump", Count = 7 }, filePath);
            var sample = (Sample)new CustomXmlSerializer(typeof(Sample)).Deserialize(filePath);
            // The file is deleted before the asserts run, so a failing assertion does not leave it
            // behind.
            File.Delete(filePath);
            Assert.Equal("pump", sample.Name);
            Assert.Equal(7, sample.Count);
        }

        [Fact]
        public void DeserializeOfAMissingFileGivesANewDefaultInstance() {
            // The path is expected not to exist. The result is then a new Sample that keeps its
            // initializer values.
            var sample = (Sample)new CustomXmlSerializer(typeof(Sample)).Deserialize(Path.Combine(Path.GetTempPath(), "missing-sample.xml"));
            Assert.Equal("default", sample.Name);
            Assert.Equal(0, sample.Count);
        }

        #endregion
    }
}

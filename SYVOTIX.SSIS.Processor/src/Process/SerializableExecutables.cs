/*
 * Wraps an SSIS Executables collection so XmlSerializer can treat it as an Executables root
 * holding Executable elements; the indexer reads through to the wrapped collection, and the
 * parameterless constructor leaves that collection null.
 */
using System;
using System.Xml.Serialization;
using Microsoft.SqlServer.Dts.Runtime;

namespace SYVOTIX.SSIS.Processor.Process
{
    [Serializable]
    [XmlRoot("Executables")]
    [XmlInclude(typeof(Executable))]
    public class SerializableExecutables
    {
        private Executables executables;

        [XmlElement(ElementName = "Executable", Type = typeof(Executable))]
        public Executable this[int index]
        {
            get
            {
                // With no wrapped collection, any index returns null instead of throwing.
                if (executables != null) return executables[index];
                else
                    return null;
            }
            set
            {
            }
        }
        public SerializableExecutables()
        {
            executables = null;
        }

        public SerializableExecutables(Executables execs)
        {
            executables = execs;
        }

    }
}

// Stands in for the SSIS runtime (Microsoft.SqlServer.Dts.Runtime), which no registry serves and
// which cannot run here: it loads a .dtsx file (SQL Server 2008 format) into the members the
// documenter calls. It decrypts nothing.
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    public enum DTSExecResult { Success = 0, Failure = 1, Completion = 2, Canceled = 3 }

    public enum DTSProtectionLevel
    {
        DontSaveSensitive = 0, EncryptSensitiveWithUserKey = 1, EncryptSensitiveWithPassword = 2,
        EncryptAllWithPassword = 3, EncryptAllWithUserKey = 4, ServerStorage = 5
    }

    public interface IDTSEvents { }

    public class Application
    {
        public string PackagePassword { get; set; }

        /// <summary>
        /// A package encrypted whole with a password cannot be read without one.
        /// </summary>
        public Package LoadPackage(string fileName, IDTSEvents events)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            Package package = new Package(document);
            // Unlike the SSIS runtime, nothing is decrypted here. The file is parsed as plain XML,
            // and the password is only checked for presence. So any non-empty password loads a
            // package encrypted whole with a password, where the runtime rejects a wrong one.
            if (package.ProtectionLevel == DTSProtectionLevel.EncryptAllWithPassword && string.IsNullOrEmpty(PackagePassword))
                throw new InvalidOperationException("The package is encrypted with a password; none was given.");
            return package;
        }
    }

    public abstract class Executable
    {
        internal string ID;
    }

    public class Executables : List<Executable> { }

    /// <summary>
    /// What tasks and containers have in common.
    /// </summary>
    public abstract class DtsContainer : Executable
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string CreationName { get; set; }
    }

    public class TaskHost : DtsContainer
    {
        /// <summary>
        /// A MainPipe for a data flow task, otherwise null.
        /// </summary>
        public object InnerObject { get; set; }
    }

    /// <summary>
    /// A Sequence, For Loop or Foreach Loop container; the tasks inside it are not read.
    /// </summary>
    public class Container : DtsContainer { }

    public class Package
    {
        private readonly XmlDocument document;

        internal Package(XmlDocument document)
        {
            this.document = document;
            XmlElement root = document.DocumentElement;
            Name = Dtsx.Property(root, "ObjectName");
            // A package saved at the default level has no ProtectionLevel property.
            string level = Dtsx.Property(root, "ProtectionLevel");
            ProtectionLevel = (DTSProtectionLevel)(level.Length == 0 ? 1 : int.Parse(level));

            foreach (XmlElement element in root.SelectNodes("DTS:ConnectionManager", Dtsx.Names))
                Connections.Add(new ConnectionManager
                {
                    Name = Dtsx.Property(element, "ObjectName"),
                    Description = Dtsx.Property(element, "Description"),
                    CreationName = Dtsx.Property(element, "CreationName"),
                    ConnectionString = Dtsx.Property((XmlElement)element.SelectSingleNode("DTS:ObjectData/DTS:ConnectionManager", Dtsx.Names), "ConnectionString")
                });

            foreach (XmlElement element in root.SelectNodes("DTS:Executable", Dtsx.Names))
            {
                XmlElement pipeline = (XmlElement)element.SelectSingleNode("DTS:ObjectData/pipeline", Dtsx.Names);
                string creationName = Dtsx.Property(element, "CreationName");
                DtsContainer executable = creationName.StartsWith("STOCK:") ? new Container()
                    : (DtsContainer)new TaskHost { InnerObject = pipeline == null ? null : new MainPipe(pipeline) };
                executable.ID = Dtsx.Property(element, "DTSID");
                executable.Name = Dtsx.Property(element, "ObjectName");
                executable.Description = Dtsx.Property(element, "Description");
                executable.CreationName = creationName;
                Executables.Add(executable);
            }

            foreach (XmlElement element in root.SelectNodes("DTS:PrecedenceConstraint", Dtsx.Names))
                PrecedenceConstraints.Add(new PrecedenceConstraint
                {
                    PrecedenceExecutable = Find(element, "-1"),
                    ConstrainedExecutable = Find(element, "0"),
                    Value = (DTSExecResult)int.Parse(Dtsx.Property(element, "Value"))
                });
        }

        public string Name { get; private set; }
        public DTSProtectionLevel ProtectionLevel { get; private set; }
        public string PackagePassword { get; set; }
        public Connections Connections { get; } = new Connections();
        public Executables Executables { get; } = new Executables();
        public PrecedenceConstraints PrecedenceConstraints { get; } = new PrecedenceConstraints();

        public void SaveToXML(out string packageXml, IDTSEvents events)
        {
            // Returns the XML exactly as it was loaded, ignores events, and leaves out any change
            // made to the objects since then. The runtime's SaveToXML serializes the package's
            // current state instead.
            packageXml = document.OuterXml;
        }

        /// <summary>
        /// The executable a constraint names on the given side (IsFrom -1 before, 0 after).
        /// </summary>
        private Executable Find(XmlElement constraint, string isFrom)
        {
            XmlElement end = (XmlElement)constraint.SelectSingleNode("DTS:Executable[@DTS:IsFrom='" + isFrom + "']", Dtsx.Names);
            return Executables.Find(e => e.ID == end.GetAttribute("IDREF"));
        }
    }

    public class Connections : List<ConnectionManager>
    {
        public new ConnectionEnumerator GetEnumerator()
        {
            return new ConnectionEnumerator(base.GetEnumerator());
        }
    }

    public class ConnectionEnumerator
    {
        private IEnumerator<ConnectionManager> items;

        internal ConnectionEnumerator(IEnumerator<ConnectionManager> items)
        {
            this.items = items;
        }

        public bool MoveNext()
        {
            return items.MoveNext();
        }

        public ConnectionManager Current
        {
            get { return items.Current; }
        }
    }

    public class ConnectionManager
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string CreationName { get; set; }
        public string ConnectionString { get; set; }
    }

    public class PrecedenceConstraints : List<PrecedenceConstraint> { }

    public class PrecedenceConstraint
    {
        public Executable PrecedenceExecutable { get; set; }
        public Executable ConstrainedExecutable { get; set; }
        public DTSExecResult Value { get; set; }
    }

    /// <summary>
    /// Reads the 2008 format, where every property is a DTS:Property element.
    /// </summary>
    internal static class Dtsx
    {
        internal static readonly XmlNamespaceManager Names = CreateNames();

        private static XmlNamespaceManager CreateNames()
        {
            XmlNamespaceManager names = new XmlNamespaceManager(new NameTable());
            names.AddNamespace("DTS", "www.microsoft.com/SqlServer/Dts");
            return names;
        }

        internal static string Property(XmlElement element, string name)
        {
            XmlNode property = element == null ? null : element.SelectSingleNode("DTS:Property[@DTS:Name='" + name + "']", Names);
            return property == null ? string.Empty : property.InnerText;
        }
    }
}

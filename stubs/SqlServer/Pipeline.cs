// Stands in for the SSIS data flow runtime (DTSPipelineWrap), which no registry serves and which
// cannot run here: a data flow task's pipeline element, read into the interfaces that the
// processor declares in Hack.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    public interface IDTSObject100 { }
}

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    /// <summary>
    /// Hack.cs marks its interfaces [TypeIdentifier], as the compiler marks types that it embeds
    /// from an interop assembly, and a compiler cannot reference such types. Inside this
    /// namespace the name finds this plain attribute instead, so that the interfaces are ordinary
    /// types, which the processor compiles against and casts to.
    /// </summary>
    internal class TypeIdentifierAttribute : Attribute { }

    public class MainPipe
    {
        internal MainPipe(XmlElement pipeline)
        {
            foreach (XmlElement component in pipeline.SelectNodes("components/component"))
                ComponentMetaDataCollection.Add(new ComponentMetaData(component));
            // A path joins the output and the input that it names by id.
            foreach (XmlElement element in pipeline.SelectNodes("paths/path"))
            {
                Path path = new Path();
                foreach (IDTSComponentMetaData100 component in ComponentMetaDataCollection)
                {
                    foreach (IDTSOutput100 output in component.OutputCollection)
                        if (output.ID.ToString() == element.GetAttribute("startId"))
                            path.StartPoint = output;
                    foreach (IDTSInput100 input in component.InputCollection)
                        if (input.ID.ToString() == element.GetAttribute("endId"))
                            path.EndPoint = input;
                }
                PathCollection.Add(path);
            }
        }

        public List<IDTSComponentMetaData100> ComponentMetaDataCollection { get; } = new List<IDTSComponentMetaData100>();
        public List<IDTSPath100> PathCollection { get; } = new List<IDTSPath100>();
    }

    internal class Path : IDTSPath100
    {
        public IDTSOutput100 StartPoint { get; set; }
        public IDTSInput100 EndPoint { get; set; }
    }

    internal class ComponentMetaData : IDTSComponentMetaData100
    {
        internal ComponentMetaData(XmlElement component)
        {
            Name = component.GetAttribute("name");
            Description = component.GetAttribute("description");
            ComponentClassID = component.GetAttribute("componentClassID");
            foreach (XmlElement input in component.SelectNodes("inputs/input"))
                inputs.Add(new Input { ID = int.Parse(input.GetAttribute("id")) });
            foreach (XmlElement output in component.SelectNodes("outputs/output"))
                outputs.Add(new Output { ID = int.Parse(output.GetAttribute("id")), SynchronousInputID = int.Parse(output.GetAttribute("synchronousInputId")) });
        }

        private readonly Collection100 inputs = new Collection100();
        private readonly Collection100 outputs = new Collection100();

        public string Description { get; set; }
        public string Name { get; set; }
        public string ComponentClassID { get; set; }
        public IDTSInputCollection100 InputCollection { get { return inputs; } }
        public IDTSOutputCollection100 OutputCollection { get { return outputs; } }
    }

    internal class Input : IDTSInput100
    {
        public int ID { get; set; }
    }

    internal class Output : IDTSOutput100
    {
        public int ID { get; set; }
        public int SynchronousInputID { get; set; }
    }

    internal class Collection100 : IDTSInputCollection100, IDTSOutputCollection100
    {
        private readonly ArrayList items = new ArrayList();

        public void Add(object item)
        {
            items.Add(item);
        }

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}

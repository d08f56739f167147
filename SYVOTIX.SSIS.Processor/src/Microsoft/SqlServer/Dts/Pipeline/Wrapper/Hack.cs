using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Reflection;
using Microsoft.SqlServer.Dts.Pipeline;
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Collections;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    /// <summary>
    /// ComponentMetaData100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [ComImport]
    [TypeIdentifier]
    [Guid("887BD061-82D4-4F06-A222-337D42E7F896")]
    public interface IDTSComponentMetaData100 : IDTSObject100
    {
        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        /// <value>The Description.</value>
        [DispId(12)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] [DispId(12)] get; [param: In] [param: MarshalAs(UnmanagedType.BStr)] [DispId(12)] set; }
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        /// <value>The Name.</value>
        [DispId(13)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(13)] get; [param: In] [param: MarshalAs(UnmanagedType.BStr)] [DispId(13)] set; }
        /// <summary>
        /// Gets or sets the ComponentClassID.
        /// </summary>
        /// <value>The ComponentClassID.</value>
        [DispId(0x65)]
        string ComponentClassID { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x65)] get; [param: In] [param: MarshalAs(UnmanagedType.BStr)] [DispId(0x65)] set; }
        /// <summary>
        /// Gets the InputCollection.
        /// </summary>
        /// <value>The InputCollection.</value>
        [DispId(102)]
        IDTSInputCollection100 InputCollection { [return: MarshalAs(UnmanagedType.Interface)] [DispId(102)] get; }
        /// <summary>
        /// Gets the OutputCollection.
        /// </summary>
        /// <value>The OutputCollection.</value>
        [DispId(103)]
        IDTSOutputCollection100 OutputCollection { [return: MarshalAs(UnmanagedType.Interface)] [DispId(103)] get; }
    }

    /// <summary>
    /// IDTSInput100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [ComImport]
    [Guid("730D722C-2E00-4C7A-8641-0D378353A944")]
    [TypeIdentifier]
    public interface IDTSInput100 : IDTSObject100
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        [DispId(11)]
        int ID { [DispId(11)] get; [param: In] [DispId(11)] set; }
    }

    /// <summary>
    /// IDTSInputCollection100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Reflection.DefaultMemberAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [TypeIdentifier]
    [ComImport]
    [Guid("6AF41584-71F2-401E-B13E-C678B92D3A5A")]
    [DefaultMember("Item")]
    public interface IDTSInputCollection100 : IEnumerable
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// Gets the Count.
        /// </summary>
        /// <value>The Count.</value>
        [DispId(13)]
        int Count { [DispId(13)] get; }
    }

    /// <summary>
    /// IDTSOutput100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [ComImport]
    [TypeIdentifier]
    [Guid("89B8E306-7C2A-472F-8850-7202B4DAF17B")]
    public interface IDTSOutput100 : IDTSObject100
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        [DispId(11)]
        int ID { [DispId(11)] get; [param: In] [DispId(11)] set; }
        /// <summary>
        /// Gets or sets the SynchronousInputID.
        /// </summary>
        /// <value>The SynchronousInputID.</value>
        [DispId(0x66)]
        int SynchronousInputID { [DispId(0x66)] get; [param: In] [DispId(0x66)] set; }
    }

    /// <summary>
    /// IDTSOutputCollection100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Reflection.DefaultMemberAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [TypeIdentifier]
    [ComImport]
    [DefaultMember("Item")]
    [Guid("E700706C-F23C-400A-BD62-AC760B11B985")]
    public interface IDTSOutputCollection100 : IEnumerable
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// IDTSPath100
    /// </summary>
    /// <seealso cref="T:System.Runtime.InteropServices.ComImport" />
    /// <seealso cref="T:System.Runtime.InteropServices.GuidAttribute" />
    /// <seealso cref="T:System.Runtime.InteropServices.TypeIdentifierAttribute" />
    [ComImport]
    [TypeIdentifier]
    [Guid("E25E234C-0F9A-4A2D-93A8-1AA097E6355C")]
    public interface IDTSPath100 : IDTSObject100
    {
        /// <summary>
        /// Gets or sets the StartPoint, the output of the upstream component.
        /// </summary>
        /// <value>The StartPoint.</value>
        [DispId(101)]
        IDTSOutput100 StartPoint { [return: MarshalAs(UnmanagedType.Interface)] [DispId(101)] get; [param: In] [param: MarshalAs(UnmanagedType.Interface)] [DispId(101)] set; }
        /// <summary>
        /// Gets or sets the EndPoint, the input of the downstream component.
        /// </summary>
        /// <value>The EndPoint.</value>
        [DispId(102)]
        IDTSInput100 EndPoint { [return: MarshalAs(UnmanagedType.Interface)] [DispId(102)] get; [param: In] [param: MarshalAs(UnmanagedType.Interface)] [DispId(102)] set; }
    }



}

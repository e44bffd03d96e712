// Stand-in for Xamarin.Mac (Foundation): plain objects, and a main thread that is the host's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using AppKit;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public string Name { get; }
		public RegisterAttribute (string name) { Name = name; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public string Selector { get; }
		public ExportAttribute (string selector) { Selector = selector; }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector) { }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	public class NSObject : IDisposable
	{
		public IntPtr Handle { get; }

		public NSObject () { }
		public NSObject (IntPtr handle) { Handle = handle; }

		/// <summary>Queues the action to the host's main loop.</summary>
		public void BeginInvokeOnMainThread (Action action) => MainLoop.Post (action);

		public virtual void Dispose () { }
	}

	public class NSString : NSObject
	{
		readonly string value;
		public NSString () { value = ""; }
		public NSString (string value) { this.value = value ?? ""; }
		public static explicit operator NSString (string value) => new NSString (value);
		public override string ToString () => value;
	}

	public class NSUrl : NSObject
	{
		public NSUrl (string path) { Path = path; }
		public string Path { get; }
	}

	public class NSNotification : NSObject
	{
	}

	public class NSIndexSet : NSObject, IEnumerable<nuint>
	{
		readonly SortedSet<nuint> indexes;
		public NSIndexSet (IEnumerable<nuint> indexes) { this.indexes = new SortedSet<nuint> (indexes); }
		public nuint Count => (nuint)indexes.Count;
		public IEnumerator<nuint> GetEnumerator () => indexes.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}
}

namespace ObjCRuntime
{
	/// <summary>Stand-in for Xamarin.Mac: the program imports this namespace and calls nothing in it.</summary>
	public static class Runtime { }
}
namespace CoreFoundation
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CFRunLoop { }
}
namespace CoreText
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CTFont { }
}
namespace CoreImage
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CIImage { }
}
namespace CoreAnimation
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CALayer { }
}
namespace CoreGraphics
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CGContext { }
}
namespace CoreLocation
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class CLLocation { }
}
namespace AuthenticationServices
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class ASAuthorization { }
}
namespace Security
{
	/// <summary>Stand-in for Xamarin.Mac: imported, nothing called.</summary>
	public static class SecKeyChain { }
}

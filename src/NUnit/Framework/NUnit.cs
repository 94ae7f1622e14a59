/*
 * Supplies the NUnit names that test fixtures compile against: marker attributes, a few context
 * properties and an Assert class. Is builds small constraint objects that the matching Assert
 * overloads unpack. A failing check throws AssertionException with a default text, or with the
 * caller's message when it is not null. Floating-point equality uses an absolute tolerance of
 * 1e-6, and object equality goes through the expected value's Equals.
 */
using System;
using System.Reflection;
using System.Threading;

namespace NUnit.Framework
{
	// Minimal NUnit 3 standalone implementation sufficient for compiling and running isolated TestFixtures without nunitlite/nunit.framework.dlls downloads.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class TestFixtureAttribute : Attribute
	{
		public TestFixtureAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class TestAttribute : Attribute
	{
		public TestAttribute() { }
	}
	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class SetUpFixtureAttribute : Attribute
	{
		public SetUpFixtureAttribute() { }
	}

	/// <summary>
	/// Without AttributeUsage this attribute, like TearDownAttribute, takes the default usage: any
	/// target, once per target, inherited.
	/// </summary>
	public class SetUpAttribute : Attribute
	{
		public SetUpAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class OneTimeSetUpAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class OneTimeTearDownAttribute : Attribute { }

	public class TearDownAttribute : Attribute { }

	/// <summary>
	/// Holds failed and skipped counts and a duration exactly as given to the constructor; nothing
	/// here computes them.
	/// </summary>
	public class TestResult
	{
		public int Failed { get; set; }
		public int Skipped { get; set; }
		public double Duration { get; set; }
		public TestResult(int f, int s, double d) { 
			Failed = f; Skipped = s; Duration = d;
		}
	}

	public static class TestContext {
		/// <summary>
		/// Both properties return the process's current working directory, so the result depends on
		/// where the process was started.
		/// </summary>
		public static string CurrentContextDirectory { get { return System.Environment.CurrentDirectory; } }
		public static string CurrentContext { get { return System.Environment.CurrentDirectory; } }
	}

	public static class TestExecutionContext {
		/// <summary>
		/// Always the empty token, which never signals cancellation.
		/// </summary>
		public static System.Threading.CancellationToken CurrentContext { get { return System.Threading.CancellationToken.None; } }
	}

	public static class Is
	{
		/// <summary>
		/// Each factory only wraps its argument; the checks happen in Assert.That, Assert.AreEqual
		/// and Assert.IsInstanceOf.
		/// </summary>
		public static EqualConstraint EqualTo(object expected) { return new EqualConstraint(expected); }
		public static NullConstraint Null() { return new NullConstraint(); }
		public static TypeConstraint TypeOf(Type t) { return new TypeConstraint(t); }
	}

	public class EqualConstraint {
		public object Expected;
		public EqualConstraint(object expected) { Expected = expected; }
	}

	public class NullConstraint { }
	public class TypeConstraint { public Type Type; public TypeConstraint(Type t) { Type = t; } }

	public static class Assert
	{
		public static void AreEqual(double expected, double actual) {
			// The difference is absolute, so 1.0 and 1.0000005 are equal, and 1e-7 and 5e-7 are
			// also equal despite a fivefold gap.
			if (Math.Abs(expected - actual) > 1e-6) throw new AssertionException(String.Format("Expected {0}, got {1}", expected, actual));
		}
		public static void AreEqual(int expected, int actual) {
			if (expected != actual) throw new AssertionException(String.Format("Expected {0}, got {1}", expected, actual));
		}
		public static void AreEqual(long expected, long actual) {
			if (expected != actual) throw new AssertionException(String.Format("Expected {0}, got {1}", expected, actual));
		}
		/// <summary>
		/// Two nulls pass; otherwise Equals of the expected value decides, so boxed values of
		/// different types differ: (object)1 against (object)1L fails because Int32.Equals rejects
		/// a boxed Int64.
		/// </summary>
		public static void AreEqual(object expected, object actual) {
			if (expected == null && actual == null) return;
			if (expected == null || actual == null || !expected.Equals(actual)) throw new AssertionException(String.Format("Expected {0}, got {1}", expected == null ? "null" : expected, actual == null ? "null" : actual));
		}
		
		/// <summary>
		/// The int is widened to double and compared with the same 1e-6 tolerance, so 3 and
		/// 3.0000005 pass.
		/// </summary>
		public static void AreEqual(int expected, double actual, string message) {
			if (Math.Abs(expected - actual) > 1e-6) throw new AssertionException(message ?? String.Format("Expected {0}, got {1}", expected, actual));
		}

		public static void AreEqual(double expected, double actual, string message) {
			if (Math.Abs(expected - actual) > 1e-6) throw new AssertionException(message ?? String.Format("Expected {0}, got {1}", expected, actual));
		}

		public static void AreEqual(object expected, object actual, string message) {
			if (expected == null && actual == null) return;
			if (expected == null || actual == null || !expected.Equals(actual)) throw new AssertionException(message ?? String.Format("Expected {0}, got {1}", expected == null ? "null" : expected, actual == null ? "null" : actual));
		}

		/// <summary>
		/// Unpacks the expected value from the constraint and compares it the same way as the
		/// object overload.
		/// </summary>
		public static void AreEqual(EqualConstraint expected, object actual, string message) {
			if ((expected == null || expected.Expected == null) && actual == null) return;
			if (expected.Expected == null || actual == null || !expected.Expected.Equals(actual)) throw new AssertionException(message ?? String.Format("Expected {0}, got {1}", expected.Expected == null ? "null" : expected.Expected, actual == null ? "null" : actual));
		}

		/// <summary>
		/// Two nulls count as equal and fail; a null against a non-null value always passes.
		/// </summary>
		public static void AreNotEqual(object expected, object actual) {
			if (expected == null && actual == null) throw new AssertionException(String.Format("Expected not {0}, got {1}", expected == null ? "null" : expected, actual == null ? "null" : actual));
			if (expected != null && actual != null && expected.Equals(actual)) throw new AssertionException(String.Format("Expected not {0}, got {1}", expected == null ? "null" : expected, actual == null ? "null" : actual));
		}

		public static void AreNotEqual(EqualConstraint expected, object actual) {
			if ((expected == null || expected.Expected == null) && actual == null) throw new AssertionException(String.Format("Expected not {0}, got {1}", expected == null ? "null" : expected.Expected, actual == null ? "null" : actual));
			if (expected != null && expected.Expected != null && actual != null && expected.Expected.Equals(actual)) throw new AssertionException(String.Format("Expected not {0}, got {1}", expected == null ? "null" : expected.Expected, actual == null ? "null" : actual));
		}

		public static void IsTrue(bool condition) {
			if (!condition) throw new AssertionException("Expected true, got false");
		}

		public static void IsFalse(bool condition) {
			if (condition) throw new AssertionException("Expected false, got true");
		}

		public static void IsTrue(bool condition, string message) {
			if (!condition) throw new AssertionException(message ?? "Expected true, got false");
		}

		public static void IsFalse(bool condition, string message) {
			if (condition) throw new AssertionException(message ?? "Expected false, got true");
		}
		
		/// <summary>
		/// Same rule as AreEqual with an EqualConstraint: nulls on both sides pass, otherwise
		/// Equals of the expected value decides.
		/// </summary>
		public static void That(object actual, EqualConstraint constraint, string message) {
			if (constraint.Expected == null && actual == null) return;
			if (constraint.Expected == null || actual == null || !constraint.Expected.Equals(actual)) throw new AssertionException(message ?? String.Format("Expected {0}, got {1}", constraint.Expected == null ? "null" : constraint.Expected, actual == null ? "null" : actual));
		}

		/// <summary>
		/// Passes only for a null actual value.
		/// </summary>
		public static void That(object actual, NullConstraint constraint, string message) {
			if (actual != null) throw new AssertionException(message ?? String.Format("Expected null, got {0}", actual));
		}
		
		/// <summary>
		/// Accepts subclasses and interface implementations through IsInstanceOfType, and passes
		/// without checking when either argument is null.
		/// </summary>
		public static void IsInstanceOf(Type expected, object actual) {
			if (expected != null && actual != null && !expected.IsInstanceOfType(actual))
				throw new AssertionException(String.Format("Expected instance of {0}, got {1}", expected.FullName, actual.GetType().FullName));
		}

		/// <summary>
		/// Unlike the Type overload, this one requires the exact runtime type, so a subclass
		/// instance fails, and any null fails.
		/// </summary>
		public static void IsInstanceOf(TypeConstraint expected, object actual) {
			if (expected == null || actual == null || expected.Type == null || actual.GetType() != expected.Type)
				throw new AssertionException(String.Format("Expected type {0}, got {1}", expected == null || expected.Type == null ? "unknown" : expected.Type.FullName, actual == null ? "null" : actual.GetType().FullName));
		}
	}

	/// <summary>
	/// Every failing Assert method in this file throws this type.
	/// </summary>
	public class AssertionException : Exception { public AssertionException(string msg) : base(msg) { } }
	public class IgnoreException : Exception { public IgnoreException(string msg) : base(msg) { } }
}

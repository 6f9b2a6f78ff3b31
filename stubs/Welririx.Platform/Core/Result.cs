// Stand-in of the Welririx platform: the result of every platform call.
using System;

namespace Welririx.Core
{
	public enum ResultSeverity { Information, Warning, Error }

	public class Result
	{
		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }
		public Exception Exception { get; private set; }
		public bool IsNoDataFound { get; private set; }

		public Result(long code, ResultSeverity severity, string description) : this(code, severity, description, null) { }

		public Result(long code, ResultSeverity severity, string description, Exception exception)
		{
			Code = code;
			Severity = severity;
			Description = description ?? "";
			Exception = exception;
		}

		public static Result Success { get { return new Result(0, ResultSeverity.Information, ""); } }

		public static Result NoDataFound { get { return new Result(0, ResultSeverity.Information, "No data found") { IsNoDataFound = true }; } }

		public static Result Failure(long code, string description, Exception exception = null)
		{
			return new Result(code, ResultSeverity.Error, description, exception);
		}

		public bool IsSuccess { get { return Severity != ResultSeverity.Error; } }
		public bool HasFailed { get { return !IsSuccess; } }

		/// <summary>Keeps the more severe of the two; at equal severity the first that carries a code.</summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b;
			if (b == null) return a;
			Result kept = b.Severity > a.Severity || (b.Severity == a.Severity && a.Code == 0 && b.Code != 0) ? b : a;
			Result sum = new Result(kept.Code, kept.Severity, kept.Description, kept.Exception);
			sum.IsNoDataFound = a.IsNoDataFound || b.IsNoDataFound;
			return sum;
		}

		public Result Assert(string message)
		{
			if (HasFailed)
				throw new ResultException(this, message);
			return this;
		}

		public override string ToString()
		{
			return Severity + (Code != 0 ? " " + Code : "") + (Description.Length > 0 ? ": " + Description : "");
		}
	}

	public class ResultException : Exception
	{
		public Result Result { get; private set; }

		public ResultException(Result result, string message) : base(message + " (" + result + ")")
		{
			Result = result;
		}
	}
}

/*
 * Supplies the API base address and an environment label for each build setup through IApiConfig;
 * callers pick one subclass and read its two properties.
 */
using DalreZa.Contracts.Services;

namespace DalreZa.Core.Models
{
	public abstract class ApiConfigBase : IApiConfig
	{
		public abstract string Url { get; }
		public abstract string Environment { get; }
	}

	public class ApiConfigDebug : ApiConfigBase
	{
		public override string Url => "https://dev-inspections.example/api";
		public override string Environment => "Debug";
	}
	
	public class ApiConfigDevelopment : ApiConfigBase
	{
		public override string Url => "https://dev-inspections.example/api";
		public override string Environment => "Sandbox";
	}

	public class ApiConfigProduction : ApiConfigBase
	{
		/// <summary>
		/// Read from the process environment on every access, and falls back to the built-in
		/// address when DALREZA_API_URL is unset.
		/// </summary>
		public override string Url => System.Environment.GetEnvironmentVariable("DALREZA_API_URL") ?? "https://inspections.example/api";
		public override string Environment => "";
	}
}

/*
 * Declares an asynchronous REST client with one method per HTTP verb (GET, PUT, DELETE and POST).
 * All four take the same parameters and return the response as a type T that the caller chooses.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace MagnuM.Services.Rest
{
	public interface IRestService
	{
		/// <summary>
		/// Every verb, GET included, takes a request body object. The extra headers default to
		/// null, and the ignored status codes are a params array, so callers may pass none.
		/// </summary>
		Task<T> GetAsync<T>(
		    string resource,
		    object requestBody,
		    IDictionary<string, string> additioalHeaders = null,
		    params HttpStatusCode[] statusCodesForIgnore);

		Task<T> PutAsync<T>(
		    string resource,
		    object requestBody,
		    IDictionary<string, string> additioalHeaders = null,
		    params HttpStatusCode[] statusCodesForIgnore);

		Task<T> DeleteAsync<T>(
		    string resource,
		    object requestBody,
		    IDictionary<string, string> additioalHeaders = null,
		    params HttpStatusCode[] statusCodesForIgnore);

		Task<T> PostAsync<T>(
		    string resource,
		    object requestBody,
		    IDictionary<string, string> additioalHeaders = null,
		    params HttpStatusCode[] statusCodesForIgnore);
	}
}

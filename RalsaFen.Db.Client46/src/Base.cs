/*
 * Wraps a RestSharp client for a storage service. One of the Init overloads must run first to set
 * the client, the secret and optionally the storage type, which the call methods then copy into
 * each dynamic request. Each call builds a request for the given path and verb, adds the request
 * as a JSON body, executes it and turns the reply into a BasicResponse, a SearchResult or another
 * type. Any error thrown along the way, including transport failures raised by Content, comes back
 * as a result with Success false and the exception message rather than escaping.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Configuration;

namespace RalsaFen.Db.Client46
{
  public class Base
  {
    public void Init( StorageType origin, string apiSecret, string serviceUrl )
    {
      Service = new RestClient( serviceUrl != null ? serviceUrl : _defaultSvcUrl );
      _apiSecret = apiSecret;
      // Only this overload sets the storage type, as the lower-cased enum name; the other two keep
      // the "mongodb" default or whatever was set before.
      _storageType = origin.ToString().ToLower();
    }

    public void Init( string apiSecret, string serviceUrl )
    {
      Service = new RestClient( serviceUrl != null ? serviceUrl : _defaultSvcUrl );
      _apiSecret = apiSecret;
    }

    public void Init( string apiSecret )
    {
      Service = new RestClient( _defaultSvcUrl );
      _apiSecret = apiSecret;
    }

    internal T Run<T>( Method verb, string path, dynamic request )
    {
      try
      {
        var req = new RestRequest( path, verb );

        try
        {
          // The storage type is filled in only when the caller left it null. A request with no
          // such member, or one that can't be written, throws a binder error that the empty catch
          // ignores, so the call still goes ahead.
          if ( request.storageType == null )
            request.storageType = _storageType;
        }
        catch
        {
        }

        req.AddJsonBody( JsonConvert.SerializeObject( request ) );

        // A reply body that is not valid JSON for T, or a transport error, throws here and ends
        // as an unsuccessful result.
        return JsonConvert.DeserializeObject<T>( Content( Service.Execute( req ) ) );
      }
      catch ( Exception ex )
      {
        // Round-tripping the failure through JSON lets a generic T pick up Success and Error by
        // matching property names, which a direct cast could not do.
        return JsonConvert.DeserializeObject<T>( JsonConvert.SerializeObject( new BasicResponse { Success = false, Error = ex.Message } ) );
      }
    }

    internal BasicResponse bCall( Method verb, string path, dynamic request )
    {
      // Both members are set unconditionally, so the request must accept new members, as an
      // ExpandoObject does. These assignments run before Run's try, so a failure here reaches the
      // caller.
      request.secretkey = _apiSecret;
      request.storageType = _storageType;

      return Run<BasicResponse>( verb, path, request );
    }

    internal SearchResult sCall( Method verb, string path, dynamic request )
    {
      try
      {
        var req = new RestRequest( path, verb );

        request.secretkey = _apiSecret;
        request.storageType = _storageType;
        // Reading this flag on a request that lacks it throws, and the call ends as a failed
        // SearchResult.
        if ( request.SerializeBeforePost )
          req.AddJsonBody( JsonConvert.SerializeObject( request ) );
        else
          req.AddJsonBody( request );

        return JsonConvert.DeserializeObject<SearchResult>( Content( Service.Execute( req ) ) );
      }
      catch ( Exception ex )
      {
        return new SearchResult { Success = false, Error = ex.Message };
      }
    }

    public BasicResponse BasicCall( Method verb, string path, dynamic request )
    {
      try
      {
        var req = new RestRequest( path, verb );

        // Unlike the other calls, no secret or storage type is added; the request goes out as
        // given.
        req.AddJsonBody( request );

        return JsonConvert.DeserializeObject<BasicResponse>( Content( Service.Execute( req ) ) );
      }
      catch ( Exception ex )
      {
        return new BasicResponse { Success = false, Error = ex.Message };
      }
    }

    public SearchResult SearchCall( Method verb, string path, dynamic request )
    {
      try
      {
        var req = new RestRequest( path, verb );

        // Adds the secret but not the storage type.
        request.secretkey = _apiSecret;
        req.AddJsonBody( JsonConvert.SerializeObject( request ) );

        return JsonConvert.DeserializeObject<SearchResult>( Content( Service.Execute( req ) ) );
      }
      catch ( Exception ex )
      {
        return new SearchResult { Success = false, Error = ex.Message };
      }
    }

    // The reply body. A request that failed in transport (no service, a timeout) has none, so
    // its error is thrown for the caller's catch to report.
    static string Content( IRestResponse response )
    {
      if ( response.ErrorException != null )
        throw response.ErrorException;
      return response.Content;
    }

    //
    // Attributes
    //
    public           string      _defaultSvcUrl = ConfigurationManager.AppSettings[ "DefaultGarvevikDbSvcUrl" ];
    public           string      _apiSecret     = null;
    /// <summary>
    /// Used when Init runs without a StorageType.
    /// </summary>
    public           string      _storageType   = "mongodb";
    public           RestClient  Service        = null;
  }

}

/*
 * Fetches an animation over HTTP and turns it into a SolbenixAnimationDef, with the parser chosen
 * by the response's content-type. The URL overload builds an accept header from
 * preferCompactAnimation and hands the request promise to the promise overload. That overload
 * waits for the response, checks for a request error and a single content-type, then routes marm
 * and compact bodies through MarmLoader and JSON through the shared jsonLoader before calling the
 * matching AnimationParser method. A failure at the request, loader or parser stage rejects the
 * one promise returned to the caller.
 */
using System;
using System.Collections.Generic;

namespace SOLBENIX
{
    public class AnimationLoader
    {
        /// <summary>
        /// Read only when the URL overload builds the accept header; the response side handles all
        /// three formats whatever this flag is set to.
        /// </summary>
        public bool preferCompactAnimation = false;
        private const string FormatMarm = "model/x-solbenix-animation+marm";
        private const string FormatCompact = "model/x-solbenix-animation-compact";
        private const string FormatJson = "application/json";

        /// <summary>
        /// Quality values rank the formats for the server: compact 1.0, marm 0.7, JSON 0.5 when
        /// compact is preferred; otherwise marm 1.0 and JSON 0.5.
        /// </summary>
        public Promise<SolbenixAnimationDef> Load(Uri url, string effectName)
        {
            var headers = new Dictionary<string, string>();
            if (preferCompactAnimation)
            {
                headers["accept"] = FormatCompact + ";q=1.0," + FormatMarm + ";q=0.7," + FormatJson + ";q=0.5";
            }
            else
            {
                headers["accept"] = FormatMarm + ";q=1.0," + FormatJson + ";q=0.5";
            }
            return Load(ServiceProvider.Get().http.Get(url, headers, null), url, effectName);
        }

        /// <summary>
        /// The same HTTP promise is handed on to the format loader, which reads the body again from
        /// the settled response.
        /// </summary>
        public Promise<SolbenixAnimationDef> Load(Promise<IHttpResponse> httpPromise, Uri url, string effectName)
        {
            // Returned at once and settled later, once the HTTP promise and then the chosen loader
            // and parser have settled.
            var promise = new Promise<SolbenixAnimationDef>();
            httpPromise.Match(response =>
            {
                if (response.error != null) {
                    promise.Reject(new Error(
                        "Request for animation " + url + " failed with status code " + response.status + ": " + response.error,
                        "ANIMLOAD-0"));
                    return;
                }
                if (!response.headers.ContainsKey("content-type"))
                {
                    promise.Reject(new Error("Response missing content-type", "ANIMLOAD-1"));
                    return;
                }
                var contentType = response.headers["content-type"];
                // Exactly one content-type value is required, because an exact string match picks
                // the parser.
                if (contentType.Count != 1) {
                    promise.Reject(new Error("Unexpected animation content-type header count", "ANIMLOAD-2"));
                } else if (contentType[0] == FormatMarm) {
                    // Marm and compact bodies are both read by MarmLoader; only the parser call
                    // that follows differs.
                    MarmLoader.Load(httpPromise, url)
                        .Match(marm =>
                            AnimationParser.ParseMarmAnimation(marm).Match(anim => promise.Accept(anim), err => promise.Reject(err)), err => promise.Reject(err));
                } else if (contentType[0] == FormatJson) {
                    // JSON carries no kind marker, so skeletal or morph is inferred from the URL
                    // path.
                    var isSkel = url.LocalPath.Contains("/animation/skeletal/");
                    var isMorph = url.LocalPath.Contains("/animation/morph/");
                    // A path with neither segment is rejected before the body is parsed; if both
                    // segments appear, isSkel is true and it alone is passed to the parser, so the
                    // animation is treated as skeletal.
                    if (!isSkel && !isMorph) {
                        promise.Reject(new Error("Unexpected animation keyframe type " + contentType[0], "ANIMLOAD-3"));
                        return;
                    }
                    ServiceProvider
                        .Get().jsonLoader.Load<JsonAnimationDef>(httpPromise, url)
                        .Match(def =>
                            AnimationParser.ParseJsonAnimation(def, isSkel).Match(anim => promise.Accept(anim), err => promise.Reject(err)), err => promise.Reject(err));
                } else if (contentType[0] == FormatCompact) {
                    MarmLoader.Load(httpPromise, url)
                        .Match(marm =>
                            AnimationParser.ParseCompactAnimation(marm).Match(anim => promise.Accept(anim), err => promise.Reject(err)), err => promise.Reject(err));
                } else {
                    // Matching is exact, so a value with extra parameters, such as
                    // "application/json; charset=utf-8", matches no branch and is rejected here.
                    promise.Reject(new Error("Unexpected animation content type " + contentType[0], "ANIMLOAD-4"));
                }
            }, err => promise.Reject(err));
            return promise;
        }
    }
}

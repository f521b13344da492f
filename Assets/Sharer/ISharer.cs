/*
 * Contract for a sharing service: Init overloads taking a game object name plus optional app or
 * consumer credentials, a redirect handler, credential properties, and error and completion
 * events.
 */
using System;

namespace Sharer
{
	public interface ISharer {

		event EventHandler<ErrorEventArgs> OnErrorOcurred;
		event EventHandler<CompletedEventArgs> OnCompleted;

		void Init(string gameObjectName);
		void Init(string gameObjectName, string appId);
		void Init(string gameObjectName, string consumerKey, string consumerSecret);

		void RedirectDetected(string url);

		string AppId
		{
			get;
			set;
		}

		string AppSecret
		{
			get;
			set;
		}

		string ConsumerKey
		{
			get;
			set;
		}

		string ConsumerSecret
		{
			get;
			set;
		}
	}
}

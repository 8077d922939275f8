using System;
using System.Collections.Generic;

using Solbenex.Components.Device;

namespace Solbenex.Repository {
   /// <summary>
   /// This is used to allow IEnumerables to IEnumerate over recursive folders
   /// Use Case: IFolder A contains IFolders B and C as well as IFiles D and E.
   /// IFolder C contains IFolder F and IFile G as well as IFolder H.
   /// The expected return would be the following order [D, E, G] (a depth first search)
   /// Note that if folders B, F, or H were empty then the expected result would be [D,E,G]
   /// .Reset() essentially resets the enumerator to the point it was instantiated and is deterministic
   /// </summary>
   internal class RecursiveDeviceFileEnumerator : IEnumerator<IFile> {
      /// <summary>
      /// Return true to descend into a folder; false skips its whole subtree.
      /// </summary>
      public delegate bool PredicateDelegate( IFolder folder );

      private Stack<IEnumerator<IStorageObject>> mEnumeratorStack = new Stack<IEnumerator<IStorageObject>>();
      private PredicateDelegate mPredicate = null;
      private bool mDisposed = false;

      public RecursiveDeviceFileEnumerator( IFolder rootFolder ) {
         // The root enumerator stays at the bottom of the stack. The pop loops stop at one entry,
         // so Peek never sees an empty stack.
         mEnumeratorStack.Push( rootFolder.GetStorageObjects().GetEnumerator() );
         mPredicate = DefaultFilter;
      }

      public RecursiveDeviceFileEnumerator( IFolder rootFolder, PredicateDelegate predicateFilter ) {
         mEnumeratorStack.Push( rootFolder.GetStorageObjects().GetEnumerator() );
         mPredicate = predicateFilter;
      }

      /// <summary>
      /// When finalizing, the child enumerators are left alone, since they may already have been
      /// finalized.
      /// </summary>
      ~RecursiveDeviceFileEnumerator() {
         Dispose( false );
      }

      #region IEnumerator<IFile> Members

      public IFile Current {
         // Only meaningful after MoveNext returned true, when the top enumerator sits on a file.
         get { return mEnumeratorStack.Peek().Current as IFile; }
      }

      #endregion

      #region IEnumerator Members

      object System.Collections.IEnumerator.Current {
         get { return Current; }
      }

      public bool MoveNext() {
         bool hasMoreStorageObjects = PopExhaustedFolders();

         while ( hasMoreStorageObjects ) {
            // if the next object is a file, it's pretty trivial
            if ( mEnumeratorStack.Peek().Current is IFile ) {
               break;
            }
            else {
               // if we have a folder, check if it matches the given filter criteria
               IFolder currentFolder = mEnumeratorStack.Peek().Current as IFolder;
               // A null predicate descends into every folder. Objects that are neither files nor
               // folders are skipped.
               if ( currentFolder != null && ( mPredicate == null || mPredicate( currentFolder ) ) ) {
                  // if it passes the filter test, push it's enumerator onto the stack
                  mEnumeratorStack.Push( currentFolder.GetStorageObjects().GetEnumerator() );
               }
            }

            hasMoreStorageObjects = PopExhaustedFolders();
         }

         return hasMoreStorageObjects;
      }

      /// <summary>
      /// Resets the instance of the enumerator and pops all the stacked enumerations off.
      /// Note that there will always be an enumerator at the head of the stack.  That means
      /// that calling Reset should only effectively leave that enumeration in the stack and
      /// call the reset method.
      /// </summary>
      public void Reset() {
         // remove all but the head enumeration in the stack
         while ( mEnumeratorStack.Count > 1 ) {
            mEnumeratorStack.Pop();
         }

         // Popped child enumerators are not disposed here, and the root's own enumerator must
         // support Reset.
         mEnumeratorStack.Peek().Reset();
      }

      #endregion

   
      /// <summary>
      /// The default integrated filter criteria.  Can be overridden by passing
      /// a delegate to the constructor.
      /// </summary>
      public bool DefaultFilter( IFolder folder ) {
         return !folder.Hidden;
      }

      #region IDisposable Members

      public void Dispose() {
         Dispose( true );
         GC.SuppressFinalize( this );
      }

      private void Dispose( bool disposing ) {
         if ( !mDisposed ) {
            if ( disposing ) {
               // Only enumerators still on the stack are disposed; ones popped earlier are not.
               foreach ( IEnumerator<IStorageObject> enumerator in mEnumeratorStack ) {
                  enumerator.Dispose();
               }
            }

            mDisposed = true;
         }
      }

      #endregion

      /// <summary>
      /// Pops exhausted enumerations off the stack.  Will not dispose of the item being popped off
      /// </summary>
      private bool PopExhaustedFolders() {
         bool hasMoreStorageObjects = mEnumeratorStack.Peek().MoveNext();

         // if the current enumerator is empty, remove it from the stack and move on to
         // the next one in the stack
         while ( !hasMoreStorageObjects && mEnumeratorStack.Count > 1 ) {
            mEnumeratorStack.Pop();

            // move onto the next enumerator in the stack
            hasMoreStorageObjects = mEnumeratorStack.Peek().MoveNext();
         }

         return hasMoreStorageObjects;
      }
   }
}

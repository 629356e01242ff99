/*
 * Maps view-model types to page types and builds the pages. Register records the mapping. Both
 * Resolve overloads either create a new page on every call through the page type's parameterless
 * constructor or, for single-instance registrations, build one page on first resolve and return it
 * afterwards. An unknown view-model type, or a page type that is not a Page, ends in an exception.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using FenveRix.Extensions;

namespace FenveRix.Factory {

    public class ViewContainer {

        /// <summary>
        /// Contains all ViewModel/Page with the same instance-last inserted or update
        /// </summary>
        Dictionary<Type, Page> singleInstances = new Dictionary<Type, Page>();

        /// <summary>
        /// View-model type to page type, filled by Register for both kinds of registration.
        /// </summary>
        Dictionary<Type, Type> dictionary = new Dictionary<Type, Type>();
        /// <summary>
        /// Repeat registrations of a known view-model type are ignored and the first one wins.
        /// Registering a type first as normal and then as single instance makes dictionary.Add
        /// throw for the duplicate key.
        /// </summary>
        public void Register(Type vmType, Type pageType, bool singleInstance = false) {
            if (singleInstance) {
                if (!singleInstances.ContainsKey(vmType)) {
                    singleInstances.Add(vmType, null);
                    dictionary.Add(vmType, pageType);
                }
            } else {
                if (!dictionary.ContainsKey(vmType)) {
                    dictionary.Add(vmType, pageType);
                }
            }
        }//Method

        public Page Resolve<TViewModel>() {
            Page page = null;

            if (singleInstances.ContainsKey(typeof(TViewModel))) {
                page = singleInstances[typeof(TViewModel)];
                // A null value is the placeholder Register puts in, so the page is built once here
                // and cached for later calls.
                if (page == null) {
                    page = System.Activator.CreateInstance(dictionary[typeof(TViewModel)]) as Page;
                    singleInstances[typeof(TViewModel)] = page;
                }//if
            } else if (dictionary.ContainsKey(typeof(TViewModel))) { 
                page = System.Activator.CreateInstance(dictionary[typeof(TViewModel)]) as Page;
            }//if

            if (page == null) throw new Exception("ViewModel-Page not registered");

            return page;
        }//Metodo

        public Page Resolve(Type vmType) {
            Page page = null;
            if (singleInstances.ContainsKey(vmType)) {
                page = singleInstances[vmType];
                if (page == null) {
                    page = System.Activator.CreateInstance(dictionary[vmType]) as Page;
                    singleInstances[vmType] = page;
                }
            } else if (dictionary.ContainsKey(vmType))
                page = System.Activator.CreateInstance(dictionary[vmType]) as Page;

            if (page == null) throw new Exception("ViewModel-Page not registered");
            return page;
        }//Metodo

    }
}
